/*
 * Fills a definitions object from JSON pages keyed by name. Page names and JSON strings are first
 * paired into a lookup. Then each public or non-public instance field marked with
 * GooglePageRefAttribute gets a new instance of its type, populated from its page.
 * Dictionary-typed fields are skipped, and a missing page is logged with the field left as it was.
 * OnAfterDeserialize runs once after all fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DraviBex.Serialization;
using DraviBex.ServerShared;
using UnityEngine;
using SharedLogicBase.Sources;

namespace DraviBex.ServerClientUtils
{
   	public class DefinitionsUtils
   	{
       public static void UpdateDefinitions(S.DefsData defData, IGameDefinitions defs)
   	    {
                Dictionary<string, string> pageNameToJson = new Dictionary<string, string>();

                // PageName and Json are paired by index; a repeated page name keeps its last JSON.
                for (int i = 0; i < defData.PageName.Count; i++)
                {
                   pageNameToJson[defData.PageName[i]] = defData.Json[i];
                }

                foreach (FieldInfo field in defs.GetType().GetFields(BindingFlags.Instance |  BindingFlags.Public | BindingFlags.NonPublic))
                {
                if (typeof(IDictionary).IsAssignableFrom(field.FieldType))
                    continue;

                if (Attribute.IsDefined(field, typeof(GooglePageRefAttribute)))
                {
                    var attr = (GooglePageRefAttribute)Attribute.GetCustomAttribute(field, typeof(GooglePageRefAttribute));
                    if (!pageNameToJson.ContainsKey(attr.PageName))
                    {
                        Debug.Log("Can't find page: attr.PageName " + attr.PageName);
                    }
                    else
                    {
                        var json = pageNameToJson[attr.PageName];

                        // The field is assigned before parsing, so it holds the new object even
                        // while it is being populated.
                        object instance = Activator.CreateInstance(field.FieldType);
                        field.SetValue(defs, instance);
                        
                        DefsParser.PopulateObject(json, instance);
                    }
                }
            }

            defs.OnAfterDeserialize();
        }

   	}
}
