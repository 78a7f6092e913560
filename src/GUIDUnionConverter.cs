/*
 * Lets type-converter based code turn any value into a GUIDUnion through GUIDUnion.FromObject, and
 * turn a GUIDUnion back into its hyphenated lowercase hex string.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

public class GUIDUnionConverter : TypeConverter 
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType) 
    {
        // Every source type is accepted; values FromObject does not match, such as a long, come
        // back as the Empty() union instead of failing.
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) 
    {
        return GUIDUnion.FromObject(value);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType) 
    {
        // Anything that is not a GUIDUnion, including null, yields null instead of a string.
        return ( value as GUIDUnion? )?.ToString();
    }
    
}
