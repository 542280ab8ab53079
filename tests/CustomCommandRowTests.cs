/*
 * Checks the property rules of CustomCommandsEditDataAction: when setting a type or an argument
 * keeps or drops the argument, the error message and the sub type. It also checks how the row
 * works as an equality comparer. Type names are compared ignoring case, and a null or empty type
 * does not count as a switch. The row is passed as the comparer to Distinct and to HashSet, so its
 * hash code must fold case the same way its Equals does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evritra.Voice.ActionEngine.CustomCommands;
using Evritra.Voice.VoiceViewModel.ViewModel.CustomCommands;
using Xunit;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class CustomCommandRowTests
    {
        /// <summary>
        /// Fills every compared field. TypeCount is fixed at 2, so setting it to 3 in the equality
        /// test is a real difference.
        /// </summary>
        private static CustomCommandsEditDataAction Row(string id, string type, string argument, string subType)
        {
            return new CustomCommandsEditDataAction()
            {
                Id = id,
                TypeCount = 2,
                ActionTypeName = type,
                ActionArgument = argument,
                ActionSubTypeName = subType
            };
        }

        [Fact]
        public void ArgumentIsDroppedOnlyOnARealSwitchBetweenTypes()
        {
            // None of the first four sets drops the argument. The first types an untyped row, the
            // second differs only in case, and neither null nor the set right after it counts as a
            // switch.
            var row = new CustomCommandsEditDataAction() { ActionArgument = "a.example" };
            row.ActionTypeName = "OpenWebsite";
            row.ActionTypeName = "openwebsite";
            row.ActionTypeName = null;
            row.ActionTypeName = "OpenFile";
            Assert.Equal("a.example", row.ActionArgument);

            // Only the direct change from OpenFile to OpenFolder is a real switch, so it drops the
            // argument.
            row.ActionTypeName = "OpenFolder";
            Assert.Null(row.ActionArgument);
        }

        [Fact]
        public void ErrorIsClearedByANewArgumentOrByATypeWithoutOne()
        {
            var row = new CustomCommandsEditDataAction() { ActionTypeName = "OpenFile", ActionArgument = "a.txt", ErrorMsg = "bad" };
            // Setting the same argument, a whitespace-only argument, or the same type in other
            // case all keep ErrorMsg. Only a different argument that is not blank clears it.
            row.ActionArgument = "a.txt";
            row.ActionArgument = "   ";
            row.ActionTypeName = "openfile";
            Assert.Equal("bad", row.ErrorMsg);
            row.ActionArgument = "b.txt";
            Assert.Null(row.ErrorMsg);

            row.ErrorMsg = "bad";
            // With no argument, an empty type leaves the error, but a real type clears it.
            row.ActionArgument = null;
            row.ActionTypeName = "";
            Assert.Equal("bad", row.ErrorMsg);
            row.ActionTypeName = "OpenFile";
            Assert.Null(row.ErrorMsg);

            // A switch that drops the argument clears its error too.
            row.ActionArgument = "c.txt";
            row.ErrorMsg = "bad";
            // Going from OpenFile to OpenFolder drops the argument, so its error goes with it.
            row.ActionTypeName = "OpenFolder";
            Assert.Null(row.ErrorMsg);
        }

        [Fact]
        public void SubTypeIsClearedForOtherTypesAndForAnEmptyArgument()
        {
            var row = Row("1", "OpenApp", "notepad", "Desktop");
            // A case-only type change, a null type and a whitespace argument all keep the sub
            // type. Only an empty argument clears it, so blank and empty are handled differently.
            row.ActionTypeName = "openapp";
            row.ActionTypeName = null;
            row.ActionArgument = " ";
            Assert.Equal("Desktop", row.ActionSubTypeName);
            row.ActionArgument = "";
            Assert.Null(row.ActionSubTypeName);

            row.ActionArgument = "notepad";
            row.ActionSubTypeName = "Desktop";
            // Any type other than OpenApp drops the sub type, even while an argument is set.
            row.ActionTypeName = "OpenWebsite";
            Assert.Null(row.ActionSubTypeName);
        }

        [Fact]
        public void RowsAreEqualIgnoringCaseAndDisplayState()
        {
            var row = Row("id-1", "OpenApp", "Notepad", "Desktop");
            // Id, type, argument and sub type are compared ignoring case. ErrorMsg and the
            // contents of ActionItems are left out of the comparison.
            var other = Row("ID-1", "openapp", "notepad", "DESKTOP");
            other.ErrorMsg = "shown";
            other.ActionItems.Clear();
            Assert.True(row.Equals(row, other));
            // Two nulls are equal, a null and a row are not, and two default rows with null fields
            // are equal.
            Assert.True(row.Equals(null, null));
            Assert.False(row.Equals(row, null));
            Assert.False(row.Equals(null, row));
            Assert.True(row.Equals(new CustomCommandsEditDataAction(), new CustomCommandsEditDataAction()));

            // Each lambda changes a single compared field on a fresh row, proving that Id,
            // TypeIndex, TypeCount, type, argument and sub type each break equality on their own.
            var changes = new Action<CustomCommandsEditDataAction>[]
            {
                r => r.Id = "id-2", r => r.TypeIndex = 1, r => r.TypeCount = 3, r => r.ActionTypeName = null,
                r => r.ActionArgument = "calc", r => r.ActionSubTypeName = "Store"
            };
            foreach (var change in changes)
            {
                var changed = Row("id-1", "OpenApp", "Notepad", "Desktop");
                change(changed);
                Assert.False(row.Equals(row, changed));
            }
        }

        [Fact]
        public void ComparerKeepsOneOfTwoRowsThatDifferInCase()
        {
            var row = Row("id-1", "OpenApp", "Notepad", "Desktop");
            var rows = new[] { row, Row("ID-1", "OPENAPP", "notepad", "desktop") };
            // Both Distinct and HashSet use the row as the comparer, so the two rows must hash
            // alike despite the case difference, leaving one.
            Assert.Single(rows.Distinct(row));
            Assert.Single(new HashSet<CustomCommandsEditDataAction>(rows, row));

            // Default rows with all fields null must also hash and compare alike, leaving one.
            var empty = new[] { new CustomCommandsEditDataAction(), new CustomCommandsEditDataAction() };
            Assert.Single(empty.Distinct(row));
        }

        [Fact]
        public void BothRowKindsListEveryActionTypeWithItsLabel()
        {
            // Both row kinds must list the enum names in declaration order, each with these
            // display labels. The test fails if an enum member is added without a matching label
            // here.
            var lists = new[] { new CustomCommandsEditDataAction().ActionItems, new CustomCommandsEditDataNoneAction().ActionItems };
            foreach (var items in lists)
            {
                Assert.Equal(Enum.GetNames(typeof(CustomCommandsActionType)), items.Select(i => i.ItemKey));
                Assert.Equal(new[] { "Open an app", "Open a website", "Open a file", "Open a folder" }, items.Select(i => i.ItemValue));
            }
        }
    }
}
