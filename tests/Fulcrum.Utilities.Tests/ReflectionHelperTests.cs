namespace Fulcrum.Utilities.Tests {
    using System;
    using System.Linq;
    using Fulcrum.Utilities.Helper;
    using Xunit;

    public class ReflectionHelperTests {
        private class Base {
            private int hidden = 4;
            [NonSerialized] private int cache;
        }

        private class Derived : Base {
            public int D = 3;
            public Action Act;
        }

        private static string Names(bool serializableFieldsOnly, bool removeEventsAndDelegates) {
            var fields = ReflectionHelper.GetFieldInfos(typeof(Derived), serializableFieldsOnly, removeEventsAndDelegates);
            return string.Join(",", fields.Select(fi => fi.Name).OrderBy(name => name));
        }

        [Fact]
        public void ListsFieldsOverBaseTypesWithEachFilter() {
            Assert.Equal("Act,cache,D,hidden", Names(false, false));
            Assert.Equal("Act,D,hidden", Names(true, false));
            Assert.Equal("cache,D,hidden", Names(false, true));
        }

        [Fact]
        public void ReadsFieldValueByName() {
            Assert.Equal(3, ReflectionHelper.GetFieldValue(new Derived(), "D"));
        }

        [Fact]
        public void GetFieldValueRejectsBadArguments() {
            Assert.Throws<ArgumentException>(() => ReflectionHelper.GetFieldValue(null, "D"));
            Assert.Throws<ArgumentException>(() => ReflectionHelper.GetFieldValue(new Derived(), ""));
            Assert.Throws<ArgumentException>(() => ReflectionHelper.GetFieldValue(new Derived(), "Missing"));
        }
    }
}
