/*
 * Builds three orders, prints whether the comparer finds each pair equal, then lists the fields of
 * Order and reads Id by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fulcrum.Utilities;
using Fulcrum.Utilities.Helper;

var first = new Order { Id = 1, Lines = new List<Line> { new Line { Sku = "A", Quantity = 2 } }, Note = "first" };
var same = new Order { Id = 1, Lines = new List<Line> { new Line { Sku = "A", Quantity = 2 } }, Note = "first" };
var other = new Order { Id = 1, Lines = new List<Line> { new Line { Sku = "A", Quantity = 3 } }, Note = "other" };

Console.WriteLine($"Equal pair: {ObjectComparer.AreObjectsEqual(first, same, false)}");
Console.WriteLine($"Pair that differs: {ObjectComparer.AreObjectsEqual(first, other, false)}");
// This makes other match first in every field except Note, so the next line shows the effect of
// the serializable-only flag alone.
other.Lines[0].Quantity = 2;
Console.WriteLine($"Differs only in [NonSerialized] Note, serializable fields only: {ObjectComparer.AreObjectsEqual(first, other, true)}");
// Passing false, true keeps [NonSerialized] fields but drops delegate fields; Id is declared on
// Entity and is listed too.
Console.WriteLine($"Fields of Order: {string.Join(", ", ReflectionHelper.GetFieldInfos(typeof(Order), false, true).Select(fi => fi.Name))}");
Console.WriteLine($"Value of Id: {ReflectionHelper.GetFieldValue(first, "Id")}");

class Entity {
    public int Id;
}

class Order : Entity {
    public List<Line> Lines;
    /// <summary>
    /// With the serializable-only flag set, this field is left out of the comparison.
    /// </summary>
    [NonSerialized] public string Note;
}

class Line {
    public string Sku;
    public int Quantity;
}
