// Stand-in for the reorderable-list inspector add-on: ReorderableList<T>, the serializable list the
// slot settings derive their tables from. Reordering is an editor feature; at run time it is a plain
// List-backed collection with the members the game uses.
using System;
using System.Collections.Generic;

[Serializable]
public class ReorderableList<T>
{
    public List<T> List = new List<T>();

    public int Count => List.Count;
    public T this[int index] { get => List[index]; set => List[index] = value; }
    public T Find(Predicate<T> match) => List.Find(match);
}
