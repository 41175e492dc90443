namespace Fulcrum.Utilities.Helper {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	public class ReflectionHelper {
		public ReflectionHelper() { }

		/// <summary>
		/// Walks the type chain up to but not including object, gathering instance fields of every
		/// level. Interfaces have a null BaseType and would fail.
		/// </summary>
		public static IEnumerable<FieldInfo> GetFieldInfos(Type objectType, bool serializableFieldsOnly, bool removeEventsAndDelegates) {
			List<FieldInfo> fieldInfos = new List<FieldInfo>();
			while (!typeof(object).Equals(objectType)) {
				fieldInfos.AddRange(objectType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance));
				objectType = objectType.BaseType;
			}
			List<FieldInfo> toBeRemoved = new List<FieldInfo>();

			if (serializableFieldsOnly) {
				// Inherit flag passed; NonSerialized is found on the field as declared.
				toBeRemoved.AddRange(fieldInfos.Where((fi) => fi.GetCustomAttributes(typeof(NonSerializedAttribute), true).Length > 0));
			}

			if (removeEventsAndDelegates) {
				// IsSubclassOf leaves out a field typed exactly as Delegate.
				toBeRemoved.AddRange(fieldInfos.Where((fi) => fi.FieldType.IsSubclassOf(typeof(Delegate))));
			}

			// Removing by value; a field listed under both filters is removed once then no longer
			// found, which List.Remove tolerates.
			foreach (var fieldInfo in toBeRemoved) {
				fieldInfos.Remove(fieldInfo);
			}

			// Distinct drops duplicate FieldInfo entries that equal each other across hierarchy
			// levels.
			return fieldInfos.Distinct();
		}

		public static object GetFieldValue(object container, string fieldName) {
            if (container == null) {
                throw new ArgumentException("container can't be null!");
            }
			if (string.IsNullOrEmpty(fieldName)) {
				throw new ArgumentException("fieldName has to have a value");
			}
			// Only the runtime type's own fields are searched, so private fields declared on a
			// base class are not found by name.
			FieldInfo fieldInfo = container.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
			if (fieldInfo == null) {
				throw new ArgumentException("Field is not found!"); 
			}
			return fieldInfo.GetValue(container);
		}
	}
}
