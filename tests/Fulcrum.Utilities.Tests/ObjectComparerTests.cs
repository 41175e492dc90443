/*
 * Tests ObjectComparer.AreObjectsEqual, which compares two object graphs by value, with a flag
 * that skips [NonSerialized] fields. The cases cover nulls, runtime type mismatch, types
 * implementing IEquatable, multi-dimensional and empty arrays, lists of unequal length,
 * self-referencing cycles, and one reference appearing twice on one side. Each test builds fresh
 * inputs and asserts the boolean result.
 */
namespace Fulcrum.Utilities.Tests {
    using System;
    using System.Collections.Generic;
    using Xunit;

    public class ObjectComparerTests {
        private class Node {
            public int Value;
            public Node Next;
            public List<string> Tags = new List<string>();
        }

        private class Cached {
            public int Value;
            [NonSerialized] public int Cache;
        }

        /// <summary>
        /// Adds no fields, so it differs from Node only by runtime type.
        /// </summary>
        private class DerivedNode : Node {
        }

        /// <summary>
        /// Equals compares only Cents. The test at EquatableTypeUsesItsOwnEquals expects the
        /// comparer to defer to it, so differing Labels still count as equal.
        /// </summary>
        private class Money : IEquatable<Money> {
            public int Cents;
            public string Label;

            public bool Equals(Money other) {
                return this.Cents == other.Cents;
            }
        }

        /// <summary>
        /// Builds the chain 1 → 2 → 3, where only the last node holds a tag, so two chains can
        /// differ three links deep.
        /// </summary>
        private static Node Chain(string lastTag) {
            var last = new Node { Value = 3 };
            last.Tags.Add(lastTag);
            return new Node { Value = 1, Next = new Node { Value = 2, Next = last } };
        }

        [Fact]
        public void ComparesObjectGraphsByValue() {
            Assert.True(ObjectComparer.AreObjectsEqual(Chain("x"), Chain("x"), false));
            Assert.False(ObjectComparer.AreObjectsEqual(Chain("x"), Chain("y"), false));
        }

        [Fact]
        public void SerializableFieldsOnlyLeavesOutNonSerializedFields() {
            var first = new Cached { Value = 1, Cache = 1 };
            var second = new Cached { Value = 1, Cache = 2 };
            Assert.True(ObjectComparer.AreObjectsEqual(first, second, true));
            // Without the flag, Cache is compared, and 1 against 2 makes the objects unequal.
            Assert.False(ObjectComparer.AreObjectsEqual(first, second, false));
        }

        [Fact]
        public void NullsAreEqualOnlyToNull() {
            Assert.True(ObjectComparer.AreObjectsEqual(null, null, false));
            Assert.False(ObjectComparer.AreObjectsEqual(new Node(), null, false));
            Assert.False(ObjectComparer.AreObjectsEqual(null, new Node(), false));
        }

        [Fact]
        public void DifferingRuntimeTypesAreNotEqual() {
            Assert.False(ObjectComparer.AreObjectsEqual(new Node(), new DerivedNode(), false));
        }

        [Fact]
        public void EquatableTypeUsesItsOwnEquals() {
            var first = new Money { Cents = 5, Label = "a" };
            Assert.True(ObjectComparer.AreObjectsEqual(first, new Money { Cents = 5, Label = "b" }, false));
            Assert.False(ObjectComparer.AreObjectsEqual(first, new Money { Cents = 6, Label = "a" }, false));
        }

        [Fact]
        public void ComparesArraysCellByCell() {
            var first = new int[2, 3];
            var second = new int[2, 3];
            Assert.True(ObjectComparer.AreObjectsEqual(first, second, false));
            second[1, 2] = 7;
            Assert.False(ObjectComparer.AreObjectsEqual(first, second, false));
            // Both arrays have six cells, but the lengths per dimension differ, so they must not
            // match.
            Assert.False(ObjectComparer.AreObjectsEqual(new int[2, 3], new int[3, 2], false));
        }

        [Fact]
        public void EmptyArraysOfAnyRankAreEqual() {
            Assert.True(ObjectComparer.AreObjectsEqual(new int[0, 3], new int[0, 3], false));
            // Neither array has any elements, yet the shapes 0×3 and 3×0 differ, so empty arrays
            // still need matching dimension lengths.
            Assert.False(ObjectComparer.AreObjectsEqual(new int[0, 3], new int[3, 0], false));
        }

        [Fact]
        public void EnumerablesOfDifferentLengthAreNotEqual() {
            Assert.False(ObjectComparer.AreObjectsEqual(new List<int> { 1, 2 }, new List<int> { 1, 2, 3 }, false));
        }

        [Fact]
        public void CyclicGraphsCompareEqual() {
            var first = new Node { Value = 1 };
            // Each node points to itself. The test expects the comparer to stop rather than
            // recurse forever, and to report the nodes equal.
            first.Next = first;
            var second = new Node { Value = 1 };
            second.Next = second;
            Assert.True(ObjectComparer.AreObjectsEqual(first, second, false));
        }

        [Fact]
        public void RepeatedReferenceIsComparedAgainstEachPartner() {
            var a = new Node { Value = 1 };
            var b = new Node { Value = 2 };
            // Index 0 pairs a with a. The test expects a at index 1 to be compared again against
            // b, not skipped because a was already seen.
            Assert.False(ObjectComparer.AreObjectsEqual(new[] { a, a }, new[] { a, b }, false));
            Assert.False(ObjectComparer.AreObjectsEqual(new List<Node> { a, a }, new List<Node> { a, b }, false));
        }
    }
}
