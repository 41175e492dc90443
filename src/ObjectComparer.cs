/*
 * Decides whether two object graphs are deeply equal by recursing through their contents. The
 * static AreObjectsEqual builds a fresh instance per call, so the IEquatable cache, the type
 * counters and the visited pairs last for one comparison only. Each pair is tried in a fixed
 * order: nulls, exact runtime type, int and float, IEquatable of its own type, other value types,
 * the cycle guard, arrays, other enumerables, and finally instance fields. The first mismatch
 * anywhere ends the walk with false.
 */
namespace Fulcrum.Utilities {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using Fulcrum.Utilities.Helper;

    public class ObjectComparer {
        /// <summary>
        /// Lets the delegate of a generic IEquatableExecutor, which Activator builds at runtime, be
        /// read without knowing its type argument.
        /// </summary>
        private interface IFuncGetter {
            Func<object, object, bool> ExecuteMethod { get; }
        }

        /// <summary>
        /// Adapts IEquatable&lt;T&gt;.Equals to an object signature. Callers reach it only after
        /// both runtime types have matched T, so the as conversion and the cast succeed.
        /// </summary>
        private class IEquatableExecutor<T> : IFuncGetter {
            public bool ExecuteIEquatable(object first, object second) {
                var firstEquatable = first as IEquatable<T>;
                return firstEquatable.Equals((T)second);
            }

            Func<object, object, bool> IFuncGetter.ExecuteMethod {
                get {
                    return ExecuteIEquatable;
                }
            }
        }

        /// <summary>
        /// Matches pairs only by identity, so two distinct objects that override Equals are still
        /// treated as different nodes by the cycle guard.
        /// </summary>
        private class ReferenceEqualityComparer : IEqualityComparer<object> {
            bool IEqualityComparer<object>.Equals(object x, object y) {
                return object.ReferenceEquals(x, y);
            }

            int IEqualityComparer<object>.GetHashCode(object obj) {
                if (obj == null) {
                    throw new ArgumentNullException("obj can't be null!");
                }

                return obj.GetHashCode();
            }
        }

        private static readonly IEqualityComparer<object> referenceEqualityComparer = new ReferenceEqualityComparer();
        private object _first;
        private object _second;
        private bool _compareSerializableFieldsOnly;
        /// <summary>
        /// Every pair of reference-type objects entered, first against second; lookups are linear,
        /// so large graphs cost quadratic time.
        /// </summary>
        private ICollection<KeyValuePair<object, object>> _objectsAlreadyCompared = new List<KeyValuePair<object, object>>();
        /// <summary>
        /// Counts how many comparisons entered each runtime type, keyed by full type name.
        /// </summary>
        private Dictionary<string, int> _objectTypesCompared = new Dictionary<string, int>();
        /// <summary>
        /// Per-type cache: it holds a delegate when the type implements IEquatable of itself and
        /// null when it does not, so the interface check runs once per type.
        /// </summary>
        private Dictionary<Type, Func<object, object, bool>> _equatableMethods = new Dictionary<Type, Func<object, object, bool>>();

        private ObjectComparer(object first, object second, bool compareSerializableFieldsOnly) {
            this._first = first;
            this._second = second;
            this._compareSerializableFieldsOnly = compareSerializableFieldsOnly;
        }

        /// <summary>
        /// A new instance per call keeps the cached state of one comparison out of the next.
        /// </summary>
        public static bool AreObjectsEqual(object first, object second, bool compareSerializableFieldsOnly) {
            var comparer = new ObjectComparer(first, second, compareSerializableFieldsOnly);
            Stopwatch timingWatch = new Stopwatch();

            timingWatch.Start();
            bool areEqual = comparer.DoCompare();

            timingWatch.Stop();

            return areEqual;
        }

        /// <summary>
        /// Handles only int and float and returns null for anything else, so the caller moves on to
        /// later checks. Casting second is valid because the types already matched. Float Equals
        /// counts NaN as equal to NaN.
        /// </summary>
        private static bool? ComparePrimitiveTypes(object first, object second) {
            if (first is int) {
                return ((int)first).Equals((int)second);
            } else if (first is float) {
                return ((float)first).Equals((float)second);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Advances a multi-rank index like an odometer, with the last rank moving fastest, and
        /// returns false once it wraps past the end. For lengths [2,2]: [0,-1] gives [0,0]; [0,1]
        /// resets the last rank and carries to [1,0]; [1,1] resets both ranks and returns false.
        /// </summary>
        private static bool GetNextIndex(IList<long> indexAtEachRank, IList<long> lengthsAtEachRank) {
            for (int i = indexAtEachRank.Count - 1; i >= 0; i--) {
                var nextIndex = indexAtEachRank[i] + 1;
                if (nextIndex >= lengthsAtEachRank[i]) {
                    indexAtEachRank[i] = 0;
                } else {
                    indexAtEachRank[i] = nextIndex;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A second call on the same instance would find the root pair already recorded and return
        /// true for field-compared objects, so each instance serves one comparison.
        /// </summary>
        public bool DoCompare() {
            return this.AreObjectsEqual(this._first, this._second);
        }

        /// <summary>
        /// Only IEquatable of exactly the given type counts. A type that implements IEquatable of
        /// some other type falls through to the later checks.
        /// </summary>
        private bool DoesTypeImplementsIEquatable(Type type) {
            if (!this._equatableMethods.ContainsKey(type)) {
                var iEquatable = typeof(IEquatable<>);
                var iEquatableSpecific = iEquatable.MakeGenericType(new Type[] { type });

                if (!type.GetInterfaces().Contains(iEquatableSpecific)) {
                    this._equatableMethods.Add(type, null);
                } else {
                    var executorType = typeof(IEquatableExecutor<>);
                    executorType = executorType.MakeGenericType(new Type[] { type });
                    this._equatableMethods.Add(type, (Activator.CreateInstance(executorType) as IFuncGetter).ExecuteMethod);
                }
            }
            return this._equatableMethods[type] != null;
        }

        private bool AreObjectsEqual(object first, object second) {
            if (first == null || second == null) {
                return first == null && second == null;
            }

            // Runtime types must match exactly, so an instance of a derived class never equals one
            // of its base class, and the later casts rely on this.
            if (!first.GetType().Equals(second.GetType())) {
                return false;
            }

            if (!this._objectTypesCompared.ContainsKey(first.GetType().FullName)) {
                this._objectTypesCompared.Add(first.GetType().FullName, 0);
            }

            //Increasing counter for amount of objects compared by types
            this._objectTypesCompared[first.GetType().FullName]++;

            var primitiveComparison = ComparePrimitiveTypes(first, second);
            if (primitiveComparison != null) {
                return primitiveComparison.Value;
            }

            // Strings and other types that implement IEquatable of themselves stop here, before
            // the cycle guard and the field walk.
            if (this.DoesTypeImplementsIEquatable(first.GetType())) {
                return this.CompareIEquatable(first, second);
            }

            // Remaining structs use their own Equals, which compares fields when it is not
            // overridden.
            if (first.GetType().IsValueType) {
                return first.Equals(second);
            }

            // Cycle guard: a pair already entered, the same first against the same second, counts
            // as equal, so the walk ends; an object met again against another partner is compared.
            if (this._objectsAlreadyCompared.Any(pair => ObjectComparer.referenceEqualityComparer.Equals(pair.Key, first) &&
                ObjectComparer.referenceEqualityComparer.Equals(pair.Value, second))) {
                return true;
            }

            // Marked before recursing so a back reference to the same pair stops here.
            this._objectsAlreadyCompared.Add(new KeyValuePair<object, object>(first, second));

            // Arrays are checked before IEnumerable because they also implement it but need rank
            // and dimension checks.
            if (first is Array) {
                return this.CompareArrays(first as Array, second as Array);
            }

            if (first is IEnumerable) {
                return this.CompareEnumerable(first as IEnumerable, second as IEnumerable);
            }

            // Passing true strips delegate and event fields, and the flag also drops NonSerialized
            // fields.
            var fieldsToCompare = ReflectionHelper.GetFieldInfos(first.GetType(), _compareSerializableFieldsOnly, true);

            // Fields come from the derived type first, then each base type, and the first unequal
            // field ends the walk.
            foreach (var fieldInfo in fieldsToCompare) {
                var firstFieldValue = fieldInfo.GetValue(first);
                var secondFieldValue = fieldInfo.GetValue(second);
                if (!this.AreObjectsEqual(firstFieldValue, secondFieldValue)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Both sequences are copied into lists and compared by count, then by position, so element
        /// order matters even for unordered collections.
        /// </summary>
        private bool CompareEnumerable(IEnumerable firstEnumerable, IEnumerable secondEnumerable) {
            List<object> firstEnum = new List<object>();
            List<object> secondEnum = new List<object>();
            foreach (var o in firstEnumerable) {
                firstEnum.Add(o);
            }
            foreach (var o in secondEnumerable) {
                secondEnum.Add(o);
            }

            if (firstEnum.Count != secondEnum.Count) {
                return false;
            }

            for (int i = 0; i < firstEnum.Count; i++) {
                if (!this.AreObjectsEqual(firstEnum[i], secondEnum[i])) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Arrays of equal rank must also match in every dimension, since equal total Length alone
        /// would let a 2x3 array pass against a 3x2 one.
        /// </summary>
        private bool CompareArrays(Array first, Array second) {
            //Rank == dimensions amount
            if (first.Rank != second.Rank || first.Length != second.Length) {
                return false;
            }

            List<long> lengthsAtEachRanksOfFirst = new List<long>();

            //Checking each dimension length
            for (int i = 0; i < first.Rank; i++) {
                if (first.GetLength(i) != second.GetLength(i)) {
                    return false;
                }

                lengthsAtEachRanksOfFirst.Add(first.GetLength(i));
            }

            //Preparing list of indeces
            //If array has 2x2 dimensions, then first element would have list of indeces 
            //From 0...0, second 0...1, third 1...0, fourth 1...1 being indeces at each rank
            List<long> indexAtEachRank = new List<long>(lengthsAtEachRanksOfFirst.Count);
            for (int i = 0; i < lengthsAtEachRanksOfFirst.Count; ++i) {
                indexAtEachRank.Add(0);
            }

            // Starting the last rank at -1 lets the first GetNextIndex call land on all zeros. An
            // empty array of any rank skips the loop and compares equal.
            indexAtEachRank[indexAtEachRank.Count - 1] = -1;

            while (first.Length > 0 && ObjectComparer.GetNextIndex(indexAtEachRank, lengthsAtEachRanksOfFirst)) {
                var firstArrayValueByIndexes = first.GetValue(indexAtEachRank.ToArray());
                var secondArrayValueByIndexes = second.GetValue(indexAtEachRank.ToArray());

                if (!this.AreObjectsEqual(firstArrayValueByIndexes, secondArrayValueByIndexes)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Relies on DoesTypeImplementsIEquatable having filled the cache for this type; for an
        /// uncached type the dictionary lookup would throw.
        /// </summary>
        private bool CompareIEquatable(object first, object second) {
            return _equatableMethods[first.GetType()].Invoke(first, second);
        }
    }
}
