namespace Fulcrum.Utilities.Helper {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	public class ReflectionHelper {
		public ReflectionHelper() { }

		/// <summary>
		/// Walks the type chain up to but not including object, gathering instance fields of every
		/// level. Interfaces have a null BaseType and give an empty list.
		/// </summary>
		public static IEnumerable<FieldInfo> GetFieldInfos(Type objectType, bool serializableFieldsOnly, bool removeEventsAndDelegates) {
			List<FieldInfo> fieldInfos = new List<FieldInfo>();
			while (objectType != null && !typeof(object).Equals(objectType)) {
				fieldInfos.AddRange(objectType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
				objectType = objectType.BaseType;
			}
			List<FieldInfo> toBeRemoved = new List<FieldInfo>();

			if (serializableFieldsOnly) {
				// Inherit flag passed; NonSerialized is found on the field as declared.
				toBeRemoved.AddRange(fieldInfos.Where((fi) => fi.GetCustomAttributes(typeof(NonSerializedAttribute), true).Length > 0));
			}

			if (removeEventsAndDelegates) {
				// Fields typed Delegate or MulticastDelegate are removed as well.
				toBeRemoved.AddRange(fieldInfos.Where((fi) => typeof(Delegate).IsAssignableFrom(fi.FieldType)));
			}

			// Removing by value; a field listed under both filters is removed once then no longer
			// found, which List.Remove tolerates.
			foreach (var fieldInfo in toBeRemoved) {
				fieldInfos.Remove(fieldInfo);
			}

			// Each level lists only its own fields, so every field is listed once.
			return fieldInfos;
		}

		public static object GetFieldValue(object container, string fieldName) {
            if (container == null) {
                throw new ArgumentException("container can't be null!");
            }
			if (string.IsNullOrEmpty(fieldName)) {
				throw new ArgumentException("fieldName has to have a value");
			}
			// The runtime type is searched first, then its base types, so private fields declared on a
			// base class are found by name.
			FieldInfo fieldInfo = null;
			for (Type type = container.GetType(); fieldInfo == null && type != null; type = type.BaseType) {
				fieldInfo = type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
			}
			if (fieldInfo == null) {
				throw new ArgumentException("Field is not found!"); 
			}
			return fieldInfo.GetValue(container);
		}
	}
}
