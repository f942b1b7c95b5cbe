/*
 * General helpers: merging dictionaries, copying a directory tree recursively with a filter on
 * file-name endings, reshaping path strings, copying streams, finding the first null slot in a
 * sequence, and capitalising a string's first letter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Extensions
{
    public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> to, Dictionary<TKey, TValue> from)
    {
        // Uses Add, so a key present in both dictionaries throws ArgumentException.
        foreach (var kv in from)
            to.Add(kv.Key, kv.Value);
    }

    public static void CopyTo(this DirectoryInfo source, DirectoryInfo destination, params string[] including)
    {
        // Deletes any existing destination tree first, so the result holds only what is copied
        // here.
        if (Directory.Exists(destination.FullName))
            destination.Delete(true);

        destination.Create();

        var files = source.GetFiles();
        foreach (var file in files)
        {
            var copy = false;

            // A file is copied if its name ends with any of the given suffixes. With no suffixes,
            // no files are copied.
            foreach (var ext in including.Where(ext => file.Name.EndsWith(ext)))
            {
                copy = true;
                break;
            }

            if (!copy) continue;

            file.CopyTo(Path.Combine(destination.FullName, file.Name));
        }

        // Every subdirectory is recreated, even when it holds no matching files.
        var directories = source.GetDirectories();
        foreach (var directory in directories)
        {
            var path = Path.Combine(destination.FullName, directory.Name);
            CopyTo(directory, new DirectoryInfo(path), including);
        }
    }

    public static string GetFullName(this DirectoryInfo directoryInfo)
    {
        return GetFullName(directoryInfo.FullName);
    }

    public static string GetFullName(this FileInfo fileInfo)
    {
        return GetFullName(fileInfo.FullName);
    }

    public static string GetFullName(string name)
    {
        return name.Remove(0, 1).Replace(":/", ":///");
    }

    public static void CopyTo(this Stream input, Stream output)
    {
        // Copies in 32 KB chunks until Read returns 0. Neither stream is closed or rewound.
        var buffer = new byte[32 * 1024];
        int read;
        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            output.Write(buffer, 0, read);
    }

    // for string[] returns the first empty index for string[], otherwise first empty index for sequence
    public static int FirstEmpty<T>(this IEnumerable<T> iEnumerable, int lastIndex)
    {
        var enumerable = iEnumerable as T[] ?? iEnumerable.ToArray();

        // lastIndex is an exclusive bound on the scan, and a value above the length throws.
        // Elements are compared with null, so for value types nothing matches and -1 is returned.
        if (enumerable.Count() < lastIndex)
            throw new IndexOutOfRangeException();

        for (var i = 0; i < lastIndex; ++i)
            if (enumerable[i] == null)
                return i;
        return -1;
    }

    public static string FirstLetterToUpper(this string str)
    {
        if (str == null)
            return null;

        // Strings of length 0 or 1 go through ToUpper on the whole string.
        if (str.Length > 1)
            return char.ToUpper(str[0]) + str.Substring(1);

        return str.ToUpper();
    }
}
