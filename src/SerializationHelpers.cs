namespace DravoTec.NetIEClient;
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using DravoTec.NetIEClient.Internal;

internal static class SerializationHelpers
{
    private static byte[]? keyBytes = null;

    /// <summary>
    /// Builds the key bytes on first call and caches them, so later calls return the same array
    /// instance.
    /// </summary>
    public static byte[] GetKeyBytes()
    {
        if (keyBytes == null)
        {
            string s1 = "a1878e2052c08dce";
            // Each pair of hex digits becomes one byte, so the array is half the string's length.
            byte[] bytes = new byte[s1.Length / 2];

            for (int i = 0; i < bytes.Length; i++)
            {
                // Parsing uses the invariant culture so the result does not depend on the thread's
                // culture.
                bytes[i] = byte.Parse(s1.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber,
                    System.Globalization.CultureInfo.InvariantCulture);
            }

            keyBytes = bytes;
        }

        return keyBytes;
    }

    /// <summary>
    /// Looks up a type by name in the given assembly; for names ending in "[]" that the assembly
    /// cannot resolve, only int, double and double[] arrays from System are recognised, and anything else
    /// returns null.
    /// </summary>
    public static Type? ResolveType(Assembly assembly, string typeName)
    {
        Type? result = assembly.GetType(typeName);
        if (result == null)
        {
            if (typeName.EndsWith("[]"))
            {
                if (typeName is not null)
                {
                    string str = typeName;

                    if (str.StartsWith("System."))
                    {
                        // Drops the 7-character "System." prefix and the 2-character "[]" suffix,
                        // e.g. "System.Int32[]" (14 characters) becomes Substring(7, 5) = "Int32".
                        typeName = typeName.Substring(7, typeName.Length - 9);
                        string? key;
                        if ((key = typeName) is not null)
                        {
                            if (key == "Int32")
                            {
                                return typeof(int[]);
                            }

                            if (key == "Double")
                            {
                                return typeof(double[]);
                            }

                            // The data arrays (DataArray) are written as System.Double[][].
                            if (key == "Double[]")
                            {
                                return typeof(double[][]);
                            }
                        }
                    }
                }

                return null;
            }
        }

        return result;
    }

    // Create an instance of "type". Check constructor visibility.
    public static object? CreateSerializedObject(Type type, EventHandler? handler, Assembly assembly)
    {
        // The handler gets the first chance to supply the instance; a null Object in the event
        // args falls through to default construction.
        if (handler != null)
        {
            CreateSerializedObjectEventArgs createSerializedObjectEventArgs =
                new CreateSerializedObjectEventArgs(type, assembly);
            handler(null, createSerializedObjectEventArgs);
            object? result = createSerializedObjectEventArgs.Object;
            if (result != null)
            {
                return result;
            }
        }

        // Only a public parameterless constructor is used; types without one return null unless
        // they are arrays.
        ConstructorInfo? constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
        if (constructor != null)
        {
            return constructor.Invoke(BindingFlags.Default, null, new object[0], null);
        }

        string fullName = type.FullName;
        // Arrays have no parameterless constructor, so an empty array of the element type is
        // created instead.
        if (fullName != null && fullName.EndsWith("[]"))
        {
            fullName = fullName.Substring(0, fullName.Length - 2);
            if (fullName.StartsWith("System."))
            {
                // System element types are not looked up in the array type's own assembly; only
                // int and double get a direct answer here.
                switch (fullName)
                {
                    case "System.Int32":
                        return new int[0];
                    case "System.Double":
                        return new double[0];
                }
            }

            Type? elementType = type.Assembly.GetType(fullName);
            if (elementType != null)
            {
                return Array.CreateInstance(elementType, 0);
            }
        }

        return null;
    }

    // <summary>
    // Throws a standard exception.
    // </summary>
    // <exception cref="System.TypeLoadException">Throws always, the type cannot be serialized.</exception>
    // <param name="type">The type that could not be serialized.</param>
    public static void ThrowSerializeError(Type type)
    {
        throw new TypeLoadException(Chart.GetFormattedString("ErrSerializeClass", new object[] { type.ToString() }));
    }

    /// <summary>
    /// The incoming type argument is ignored and recomputed. The name is tried first in the given
    /// namespace, then in the assembly and namespace of each listed gallery type, in order, and
    /// finally falls back to the instance's own type.
    /// </summary>
    public static Type? ResolveGalleryType(Type? type, object instance, Assembly assembly, string typeName, string typeNamespace)
    {
        Type[] array = new Type[2]
        {
            typeof(DravoTec.NetIEClient.Galleries.Bar),
            typeof(DravoTec.NetIEClient.Internal.IGalleryType)
        };
        int num = array.Length;
        int i = 0;
        // Replaces "$" with "+", the separator reflection uses for nested type names.
        typeName = typeName.Replace("$", "+");
        type = assembly.GetType(typeNamespace + typeName);
        while (i < num && type == null)
        {
            assembly = array[i].Assembly;
            typeNamespace = array[i].Namespace;
            i++;
            type = assembly.GetType(typeNamespace + typeName);
        }

        if (type == null && instance != null)
        {
            type = instance.GetType();
        }

        return type;
    }

    /// <summary>
    /// Only the simple name before the first comma decides the special cases; those framework
    /// assemblies are returned as already loaded, without a public key token.
    /// </summary>
    public static Assembly LoadAssembly(string name, bool keepVersion)
    {
        int num = name.IndexOf(',');
        string text = (num == -1 ? name : name.Substring(0, num));
        switch (text)
        {
            case "System.Drawing":
                return typeof(System.Drawing.Color).Assembly;
            case "System.Windows.Forms":
                return typeof(System.Windows.Forms.BorderStyle).Assembly;
            case "mscorlib":
                return typeof(int).Assembly;
        }

        text = ReplaceDravoTecNamespace(text);
        if (keepVersion && num != -1)
        {
            // With keepVersion, everything from the first comma on (version, culture and so on) is
            // kept after the rewritten simple name.
            name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", text, name.Substring(num));
        }
        else
        {
            name = text;
        }

        AssemblyName assemblyName = new AssemblyName(name);
        // Every other assembly is loaded with the fixed public key token, so only assemblies
        // signed with that key will bind.
        assemblyName.SetPublicKeyToken(SerializationHelpers.GetKeyBytes());
        return Assembly.Load(assemblyName);
    }

    public static string GetAssemblyName(Assembly assembly, bool withVersion)
    {
        string fullName = assembly.FullName;
        int num = fullName.IndexOf(',');
        if (!withVersion && num != -1)
        {
            fullName = fullName.Substring(0, num);
        }

        return fullName;
    }

    public static string ToPublicTypeName(string typeName)
    {
        return ReplaceDravoTecNamespace(typeName);
    }

    /// <summary>
    /// Replaces the namespace segment right after "DravoTec." with the suffix, e.g.
    /// "DravoTec.Abc.Chart" becomes "DravoTec.NetIEClient.Chart"; names without "DravoTec." or
    /// without a dot after that segment are returned unchanged.
    /// </summary>
    internal static string ReplaceDravoTecNamespace(string typeName)
    {
        string prefix = "DravoTec.";
        int end;
        int start = typeName.IndexOf(prefix);
        if (start >= 0 && (end = typeName.IndexOf('.', (start += prefix.Length))) >= 0)
        {
            typeName = typeName.Remove(start, end - start);
            typeName = typeName.Insert(start, GetNamespaceSuffix());
        }

        return typeName;
    }

    // <summary>
    // Returns wherther the value has a Clear method to destroy any data in it.
    // </summary>
    // <param name="value">An object to clear.</param>
    // <returns>True if the object was cleared, False if it could not be cleared.</returns>
    internal static bool TryClearCollection(object? value)
    {
        IList? list = value as IList;
        if (list != null)
        {
            list.Clear();
            return true;
        }

        // A null value that is not an IList throws here. Overloaded Clear methods make GetMethod
        // throw AmbiguousMatchException.
        MethodInfo? method = value!.GetType().GetMethod("Clear");
        if (method == null)
        {
            return false;
        }

        method.Invoke(value, BindingFlags.Default, (Binder?)null, new object[0], (System.Globalization.CultureInfo?)null!);
        return true;
    }

    // <summary>
    // Returns wherther a value could be added to the list.
    // </summary>
    // <param name="value">A list to add the item to.</param>
    // <param name="item">An object to add to the list.</param>
    // <returns>True if the item was added, False if it could not be added.</returns>
    internal static bool TryAddToCollection(object? value, object? item)
    {
        IList? list = value as IList;
        if (list != null)
        {
            list.Add(item);
            return true;
        }

        // As with Clear, a null value throws, and several Add overloads make GetMethod throw
        // AmbiguousMatchException.
        MethodInfo? method = value!.GetType().GetMethod("Add");
        if (method == null)
        {
            return false;
        }

        method.Invoke(value, BindingFlags.Default, (Binder?)null, new object?[1] { item }, (System.Globalization.CultureInfo?)null!);
        return true;
    }

    // <summary>
    // Returns an unlocalized name of the app.
    // </summary>
    internal static string GetNamespaceSuffix()
    {
        return "NetIEClient";
    }

    // <summary>
    // Returns whether a type is atomic.
    // </summary>
    internal static bool IsSimpleType(Type type)
    {
        // Only Point, Color, string and primitive types count as simple; enums and decimal do not.
        return
            type == typeof(Point) ||
            type == typeof(string) ||
            type.IsPrimitive ||
            type == typeof(Color)
            ;
    }
}
