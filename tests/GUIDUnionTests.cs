/*
 * Checks GUIDUnion on its own: building an id from text, ints or any object, printing it as dashed
 * hex, equality and ordering, and the JSON, TypeConverter and Photon stream forms. None of these
 * tests uses the Host fixture or the asset table.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Xunit;

public class GUIDUnionTests
{
    /// <summary>
    /// Sixteen distinct bytes, so any reordering in parsing or printing would show.
    /// </summary>
    private const string Hex = "00112233-4455-6677-8899-aabbccddeeff";

    [Fact]
    public void IdsAreMadeFromTextOrIntsAndPrintedAsDashedHex()
    {
        GUIDUnion id = new GUIDUnion(Hex);
        Assert.Equal(Hex, id.ToString());
        // An int of 1 prints its lowest byte first, so the ints are printed byte by byte from the
        // lowest byte up.
        Assert.Equal("01000000-0000-0000-0000-000000000000", new GUIDUnion(1, 0, 0, 0).ToString());
        Assert.True(new GUIDUnion(id.AsIntArray()) == id);
        Assert.True(id.Equals((object) new GUIDUnion(Hex)));
        Assert.False(id.Equals("not an id"));
        Assert.True(GUIDUnion.Empty().IsNull);
        Assert.False(id.IsNull);
        Assert.Equal(0, id.CompareTo(new GUIDUnion(Hex)));
        // Parsing ignores case, while printing gives lower-case hex.
        Assert.Equal(id, new GUIDUnion(Hex.ToUpper()));
        Assert.True(new GUIDUnion(1, 0, 0, 0).CompareTo(new GUIDUnion(2, 0, 0, 0)) < 0);
        List<GUIDUnion> ids = new List<GUIDUnion> { id, new GUIDUnion(1, 2, 3, 4) };
        Assert.Equal(ids, GUIDUnion.FromIntArray(GUIDUnion.ToIntArray(ids)));
    }

    [Fact]
    public void FromObjectTakesKnownTypesAndGivesEmptyForTheRest()
    {
        GUIDUnion id = new GUIDUnion(Hex);
        // Null and a type FromObject does not handle, such as a double, both give the empty id
        // rather than throwing.
        Assert.Equal(GUIDUnion.Empty(), GUIDUnion.FromObject(null));
        Assert.Equal(new GUIDUnion(7, 0, 0, 0), GUIDUnion.FromObject(7));
        Assert.Equal(id, GUIDUnion.FromObject(Hex));
        Assert.Equal(id, GUIDUnion.FromObject(id.AsIntArray()));
        Assert.Equal(id, GUIDUnion.FromObject(id));
        Assert.Equal(GUIDUnion.Empty(), GUIDUnion.FromObject(1.5));
    }

    [Fact]
    public void JsonWritesTheHexTextAndIdsServeAsDictionaryKeys()
    {
        GUIDUnion id = new GUIDUnion(Hex);
        Assert.Equal($"\"{Hex}\"", JsonConvert.SerializeObject(id));
        Assert.Equal(id, JsonConvert.DeserializeObject<GUIDUnion>($"\"{Hex}\""));

        string json = JsonConvert.SerializeObject(new Dictionary<GUIDUnion, int> { { id, 3 } });
        // As a dictionary key the id is written as its hex text, and the same text reads back as
        // the equal key.
        Assert.Equal($"{{\"{Hex}\":3}}", json);
        Assert.Equal(3, JsonConvert.DeserializeObject<Dictionary<GUIDUnion, int>>(json)[id]);

        TypeConverter converter = TypeDescriptor.GetConverter(typeof(GUIDUnion));
        Assert.Equal(id, converter.ConvertFrom(Hex));
        // The converter follows FromObject: an unsupported value gives the empty id.
        Assert.Equal(GUIDUnion.Empty(), converter.ConvertFrom(2.5));
        Assert.Null(converter.ConvertTo(null, typeof(string)));
    }

    [Fact]
    public void PhotonRoundTripReadsBackTheSixteenBytes()
    {
        GUIDUnion id = new GUIDUnion(Hex);
        StreamBuffer buffer = new StreamBuffer();
        // Serialize returns the count of bytes written, 16, and the position is rewound before
        // Deserialize reads them back.
        Assert.Equal(16, GUIDUnion.Serialize(buffer, id));
        Assert.Equal(16, buffer.Length);
        buffer.Position = 0;
        Assert.Equal(id, GUIDUnion.Deserialize(buffer, 16));
    }
}
