/*
 * Pairs each command id dispatched in SharedLogicCore's source with the S type named after it, and
 * checks that MakeCommand gives that type the same id.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DraviBex.SharedLogic;
using Xunit;

namespace SharedLogic.Tests
{
    public class CommandIdTests
    {
        [Fact]
        public void EveryDispatchedIdIsMakeCommandsIdForItsType()
        {
            var source = System.IO.File.ReadAllText(Paths.Repo("src/DraviBex/SharedLogic/SharedLogicCore.cs"));
            var pairs = Regex.Matches(source, @"CommandId == (-?\d+)\) \{ // S\.(\w+)");
            // The fixed count makes a source layout that the regex no longer matches fail here,
            // instead of passing with an empty loop.
            Assert.Equal(98, pairs.Count);
            var assembly = typeof(SharedLogicCore).Assembly;
            foreach (Match pair in pairs)
            {
                var type = assembly.GetType("S." + pair.Groups[2].Value, true);
                var command = SharedLogicCore.MakeCommand(Activator.CreateInstance(type), DateTime.UnixEpoch);
                Assert.Equal(int.Parse(pair.Groups[1].Value), command.CommandId);
            }
        }
    }
}
