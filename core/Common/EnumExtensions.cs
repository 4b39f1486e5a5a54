using System.Reflection;

namespace MyApp.Common.Extensions;

public static class EnumExtensions
{
    /// <summary>The attribute of type T on this enum value's member.</summary>
    public static T GetAttribute<T>(this Enum value) where T : Attribute
        => value.GetType().GetMember(value.ToString())[0].GetCustomAttribute<T>()!;
}
