using System;

namespace S
{
    /// <summary>
    /// Представляет пользовательский атрибут для скалярных полей, который позволяет объявить,
    /// что значение поля нельзя изменить из юнити
    /// </summary>
    public class ReadOnlyField : Attribute
    { }
}
