/*
 * Tests ReflectionHelper on a small class hierarchy. GetFieldInfos is expected to include private
 * and protected fields declared on base types, drop [NonSerialized] fields when
 * serializableFieldsOnly is set, drop delegate-typed fields when removeEventsAndDelegates is set,
 * and return nothing for an interface. GetFieldValue is expected to read a field by name,
 * including a base private one, and to throw ArgumentException for a null object, an empty name or
 * an unknown name.
 */
namespace Fulcrum.Utilities.Tests {
    using System;
    using System.Linq;
    using Fulcrum.Utilities.Helper;
    using Xunit;

    public class ReflectionHelperTests {
        private interface ISomeInterface {
        }

        private class Base {
            protected int P;
            private int hidden = 4;
            [NonSerialized] private int cache;
        }

        private class Derived : Base {
            public int D = 3;
            public Action Act;
            /// <summary>
            /// Both Act (an Action) and this plain Delegate field are removed by the delegate
            /// filter in the third assertion below.
            /// </summary>
            public Delegate Del;
        }

        private static string Names(bool serializableFieldsOnly, bool removeEventsAndDelegates) {
            var fields = ReflectionHelper.GetFieldInfos(typeof(Derived), serializableFieldsOnly, removeEventsAndDelegates);
            // OrderBy uses the current culture's string comparison, not ordinal, which is why
            // lowercase "cache" falls between "Act" and "D" in the expected strings.
            return string.Join(",", fields.Select(fi => fi.Name).OrderBy(name => name));
        }

        [Fact]
        public void ListsFieldsOverBaseTypesWithEachFilter() {
            Assert.Equal("Act,cache,D,Del,hidden,P", Names(false, false));
            Assert.Equal("Act,D,Del,hidden,P", Names(true, false));
            Assert.Equal("cache,D,hidden,P", Names(false, true));
            Assert.Empty(ReflectionHelper.GetFieldInfos(typeof(ISomeInterface), false, false));
        }

        [Fact]
        public void ReadsFieldValueByName() {
            Assert.Equal(3, ReflectionHelper.GetFieldValue(new Derived(), "D"));
            // hidden is private to Base, yet it is read through a Derived instance.
            Assert.Equal(4, ReflectionHelper.GetFieldValue(new Derived(), "hidden"));
        }

        [Fact]
        public void GetFieldValueRejectsBadArguments() {
            Assert.Throws<ArgumentException>(() => ReflectionHelper.GetFieldValue(null, "D"));
            Assert.Throws<ArgumentException>(() => ReflectionHelper.GetFieldValue(new Derived(), ""));
            Assert.Throws<ArgumentException>(() => ReflectionHelper.GetFieldValue(new Derived(), "Missing"));
        }
    }
}
