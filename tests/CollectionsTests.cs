/*
 * Checks two dictionary types and the sequence helpers. One dictionary answers a default for
 * missing keys and drops keys set to that default. A serializable dictionary must survive an XML
 * round trip. The IEnumerableEx extension methods are run on a small array.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Lanrora.BaseClassLibrary.Collections.Generic;
using Xunit;

public class DictionaryWithDefaultOnMissTests
{
    [Fact]
    public void MissingKeyGivesTheDefaultAndSettingTheDefaultRemovesTheKey()
    {
        var dictionary = new DictionaryWithDefaultOnMiss<string, int>(-1);
        dictionary["a"] = 5;
        dictionary["b"] = 6;
        // Writing the default value -1 removes key b rather than storing it.
        dictionary["b"] = -1;

        Assert.Equal(5, dictionary["a"]);
        Assert.Equal(-1, dictionary["missing"]);
        Assert.False(dictionary.ContainsKey("b"));
    }

    [Fact]
    public void XmlRoundTripKeepsEveryPair()
    {
        var dictionary = new SerializableDictionary<string, int> { { "one", 1 }, { "two", 2 } };
        var serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
        var writer = new StringWriter();
        serializer.Serialize(writer, dictionary);

        var copy = (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(writer.ToString()));

        // Both sides are sorted by key because dictionary enumeration order is not part of the
        // check.
        Assert.Equal(dictionary.OrderBy(p => p.Key), copy.OrderBy(p => p.Key));
        // An empty root element must read back as an empty dictionary.
        var empty = (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader("<dictionary />"));
        Assert.Empty(empty);
    }
}

public class IEnumerableExTests
{
    [Fact]
    public void SequenceHelpers()
    {
        int[] numbers = { 1, 2, 3, 2 };

        Assert.Equal(new[] { 0, 1, 2, 3, 2 }, IEnumerableEx.Prepend(numbers, 0));
        Assert.Equal(new[] { 1, 2, 3, 2, 4 }, numbers.Concat(4));
        Assert.Equal(new[] { 1, 3 }, numbers.Except(2));
        Assert.Equal(new[] { 1, 3 }, numbers.ExceptWhere(n => n % 2 == 0));
        // Duplicates by the given equality are dropped and the first is kept: the second 2 goes,
        // and of "a" and "A" the "a" stays.
        Assert.Equal(new[] { 1, 2, 3 }, numbers.Distinct((a, b) => a == b));
        Assert.Equal(new[] { "a", "b" }, new[] { "a", "A", "b" }.Distinct((a, b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase)));
        Assert.True(numbers.ContainsAny(new[] { 9, 3 }));
        Assert.False(numbers.ContainsAny(new[] { 9 }));
        Assert.Equal("a/b", new[] { "a", "b" }.StringJoin("/"));
        Assert.NotSame(numbers, numbers.CopyShallow());
    }
}
