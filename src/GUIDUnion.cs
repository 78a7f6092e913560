#define GENERATEGUIDS

using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[StructLayout(LayoutKind.Explicit)]
[JsonConverter(typeof(GUIDUnionSerializer))]
[TypeConverter(typeof(GUIDUnionConverter))]
[Serializable]
public struct GUIDUnion : IComparable<GUIDUnion>, IEqualityComparer<GUIDUnion>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool operator ==(GUIDUnion a, GUIDUnion b)
    {
        return (a.m_Value0 == b.m_Value0
                && a.m_Value1 == b.m_Value1
                && a.m_Value2 == b.m_Value2
                && a.m_Value3 == b.m_Value3);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool operator !=(GUIDUnion a, GUIDUnion b)
    {
        return !(a == b);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool Equals(object obj)
    {
        try
        {
            return (GUIDUnion) obj == this;
        }
        catch (Exception)
        {
            return false;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GUIDUnion(int v0, int v1, int v2, int v3)
    {
        this.m_Value0 = v0;
        this.m_Value1 = v1;
        this.m_Value2 = v2;
        this.m_Value3 = v3;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GUIDUnion(JToken jObj)
    {
        string guid = jObj.ToString();
        byte[] result = StringToByteArray(guid);
        int[] work = new int[GUID_PARAMS];
        for (int i = 0; i < result.Length / 4; i++)
        {
            work[i] = BitConverter.ToInt32(result, i * 4);
        }
        this.m_Value0 = work[0];
        this.m_Value1 = work[1];
        this.m_Value2 = work[2];
        this.m_Value3 = work[3];
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static GUIDUnion FromObject(object guid)
    {
        if (guid == null)
        {
            // Let's give them an empty one back then...
            return GUIDUnion.Empty();
        }
        else if (guid is int[] arr)
        {
            return new GUIDUnion(arr);
        }
        else if (guid is int i)
        {
            return new GUIDUnion(new int[4] {i, 0, 0, 0});
        }
        else if (guid is string str)
        {
            return new GUIDUnion(str);
        }
        else if (guid is GUIDUnion gu)
        {
            return gu;
        }
        else
        {
            return GUIDUnion.Empty();
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GUIDUnion(int[] guid)
    {
        this.m_Value0 = guid[0];
        this.m_Value1 = guid[1];
        this.m_Value2 = guid[2];
        this.m_Value3 = guid[3];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int[] AsIntArray()
    {
        int[] arr = new int[4];
        arr[0] = m_Value0;
        arr[1] = m_Value1;
        arr[2] = m_Value2;
        arr[3] = m_Value3;

        return arr;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GUIDUnion(string guid)
    {
        byte[] result = StringToByteArray(guid);
        int[] work = new int[GUID_PARAMS];

        for (int i = 0; i < result.Length / 4; i++)
        {
            work[i] = BitConverter.ToInt32(result, i * 4);
        }
        
        this.m_Value0 = work[0];
        this.m_Value1 = work[1];
        this.m_Value2 = work[2];
        this.m_Value3 = work[3];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetHashCode()
    {
        return m_Value0 & m_Value1 ^ m_Value2 & m_Value3;
    }

    [JsonIgnore]
    public bool IsNull
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return this == Empty(); }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int CompareTo(GUIDUnion other)
    {
        int result = m_Value0.CompareTo(other.m_Value0);
        if (result == 0) result = m_Value1.CompareTo(other.m_Value1);
        if (result == 0) result = m_Value2.CompareTo(other.m_Value2);
        if (result == 0) result = m_Value3.CompareTo(other.m_Value3);
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static GUIDUnion Empty()
    {
        return new GUIDUnion(0, 0, 0, 0);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    static string ByteToHexBitFiddle(byte[] bytes)
    {
        char[] c = new char[bytes.Length * 2];

        for (int i = 0; i < bytes.Length; i++)
        {
            int b = bytes[i] >> 4;
            c[i << 1] = (char) (55 + b + (((b - 10) >> 31) & -7));
            b = bytes[i] & 0xF;
            c[(i << 1) + 1] = (char) (55 + b + (((b - 10) >> 31) & -7));
        }

        return new string(c);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static byte[] StringToByteArray(string hex) {
               
        if (string.IsNullOrEmpty(hex)) {
            return new byte[0];
        }

        string digits = hex.Replace("-", "");
        byte[] bytes = new byte[GUID_PARAMS];

        for (int i = 0, j = 0; j < bytes.Length && i + 1 < digits.Length; i += 2, j++)
        {
            bytes[j] = (byte)((GetHexVal(digits[i]) << 4) + (GetHexVal(digits[i + 1])));
        }

        return bytes;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int GetHexVal(char hex)
    {
        if (hex == '-')
        {
            return 0;
        }
        
        if (hex >= 'a' && hex <= 'f')
        {
            return hex - 'a' + 10;
        }
        if (hex >= 'A' && hex <= 'F')
        {
            return hex - 'A' + 10;
        }
        return hex - 48;
    } 
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string AsHex()
    {
        byte[] bytes = new byte[GUID_PARAMS];
        Buffer.BlockCopy(AsIntArray(), 0, bytes, 0, GUID_PARAMS);
        
        string hexString = ByteToHexBitFiddle(bytes);

        return hexString.ToLower().Insert(8, "-").Insert(13, "-").Insert(18, "-").Insert(23, "-");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        return AsHex();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Equals(GUIDUnion x, GUIDUnion y)
    {
        return x == y;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetHashCode(GUIDUnion obj)
    {
        return obj.GetHashCode();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<GUIDUnion> FromIntArray(int[] guids)
    {
        List<GUIDUnion> output = new List<GUIDUnion>(guids.Length / 4);
        List<int> temp = new List<int>(4);
        int counter = 0;
        for (int i = 0; i < guids.Length; i++)
        {
            temp.Add(guids[i]);
            counter++;
            if (counter == 4)
            {
                output.Add(new GUIDUnion(temp.ToArray()));
                temp.Clear();
                counter = 0;
            }
        }

        return output;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int[] ToIntArray(List<GUIDUnion> guids)
    {
        int[] outputArray = new int[guids.Count * 4];
        for (int i = 0; i < guids.Count; i++)
        {
            outputArray[i * 4] = guids[i].m_Value0;
            outputArray[i * 4 + 1] = guids[i].m_Value1;
            outputArray[i * 4 + 2] = guids[i].m_Value2;
            outputArray[i * 4 + 3] = guids[i].m_Value3;
        }

        return outputArray;
    }

    
#if GENERATEGUIDS
    [FieldOffset(0)]
    public int m_Value0;
    [FieldOffset(4)]
    public int m_Value1;
    [FieldOffset(8)]
    public int m_Value2;
    [FieldOffset(12)]
    public int m_Value3;
#endif
    
    private const int GUID_PARAMS = 16;

    private readonly static byte[] GUID_MEM_BYTES;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static GUIDUnion()
    {
        GUID_MEM_BYTES = new byte[GUID_PARAMS];

        for (int i = 0; i < 4; i++)
        {
            GUID_MEM_BYTES[i * 4] = 0x00;
            GUID_MEM_BYTES[i * 4 + 1] = 0x05;
            GUID_MEM_BYTES[i * 4 + 2] = 0xFF;
            GUID_MEM_BYTES[i * 4 + 3] = 0xFF;
        }
    }
    
    
    // Needed for Photon Serialization
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static short Serialize(StreamBuffer outStream, object customObject)
    {
        GUIDUnion union = (GUIDUnion) customObject;
        byte[] bytes = new byte[GUID_MEM_BYTES.Length];
        Buffer.BlockCopy(union.AsIntArray(), 0, bytes, 0, bytes.Length);

        outStream.Write(bytes, 0, GUID_MEM_BYTES.Length);
        
        return (short) GUID_MEM_BYTES.Length;
    }

    // Needed for Photon Serialization
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static object Deserialize(StreamBuffer inStream, short length)
    {
        byte[] bytes = new byte[GUID_MEM_BYTES.Length];

        inStream.Read(bytes, 0, bytes.Length);

        return new GUIDUnion(MemoryMarshal.Cast<byte, int>(bytes).ToArray());
    }

}
