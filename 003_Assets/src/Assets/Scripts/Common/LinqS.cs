/*
 * Hand-written equivalents of a few LINQ operations for string arrays, generic arrays and
 * ListView. For a null source, Contains returns false and every other method returns null instead
 * of throwing. Each method copies elements by index into a new array or list, so the source is
 * never modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Common
{
    public static class LinqS
    {
        public static List<string> ToStringList(string[] InStringArray)
        {
            if (InStringArray == null)
            {
                return null;
            }

            List<string> OutStringList = new List<string>(InStringArray.Length);
            for (int i = 0; i < InStringArray.Length; i++)
            {
                OutStringList.Add(InStringArray[i]);
            }
            return OutStringList;
        }

        public static string[] Skip(string[] InStringArray, int InCount)
        {
            if (InStringArray == null)
            {
                return null;
            }
            // For a 5-element array and InCount 2, OutCount is 3 and elements 2..4 move to
            // positions 0..2; InCount is meant to lie between 0 and the array length.
            int OutCount = InStringArray.Length - InCount;
            string[] OutStringArray = new string[OutCount];
            for (int i = InCount; i < InStringArray.Length; i++)
            {
                OutStringArray[i - InCount] = InStringArray[i];
            }
            return OutStringArray;
        }

        public static string[] Take(string[] InStringArray, int InCount)
        {
            if (InStringArray == null)
            {
                return null;
            }

            // The size is clamped with Math.Min and the loop stops at either bound, so asking for
            // 5 items of a 2-element array returns both.
            string[] OutStringArray = new string[Math.Min(InCount, InStringArray.Length)];
            for (int i = 0; i < InCount && i < InStringArray.Length; i++)
            {
                OutStringArray[i] = InStringArray[i];
            }
            return OutStringArray;
        }

        public static string[] Where(string[] InStringArray, Func<string, bool> InPredicate)
        {
            if (InStringArray == null)
            {
                return null;
            }
            // Capacity is the input length, so the list never has to grow; ToArray then trims it
            // to the matched items, kept in input order.
            List<string> OutStringArray = new List<string>(InStringArray.Length);
            for (int i = 0; i < InStringArray.Length; i++)
            {
                if (InPredicate(InStringArray[i]))
                {
                    OutStringArray.Add(InStringArray[i]);
                }
            }
            return OutStringArray.ToArray();
        }

        public static bool Contains<T>(T[] InArray, T InTest)
        {
            if (InArray == null || InArray.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < InArray.Length; i++)
            {
                // object.Equals treats two nulls as equal and otherwise uses the element's Equals
                // override, so value types are compared by value.
                if (object.Equals(InArray[i], InTest))
                    return true;
            }
            return false;
        }

        public static T[] ToArray<T>(ListView<T> InList)
        {
            if (InList == null)
            {
                return null;
            }
            // Copies through Count and the indexer, giving a snapshot that later changes to InList
            // do not affect.
            T[] OutArray = new T[InList.Count];
            for (int i = 0; i < InList.Count; ++i)
            {
                OutArray[i] = InList[i];
            }
            return OutArray;
        }
    }
}
