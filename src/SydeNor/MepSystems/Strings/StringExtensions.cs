/*
 * Computes the Levenshtein edit distance between two strings, keeping only two rolling rows of the
 * dynamic-programming table.
 */
using System;
using System.Linq;

namespace SydeNor.MepSystems.Strings
{
	public static class StringExtensions
	{
		public static int GetLevenshteinDistance(this string s, string value)
		{
			if (s == value)
			{
				return 0;
			}

			if (s.Length == 0)
			{
				return value.Length;
			}

			if (value.Length == 0)
			{
				return s.Length;
			}

			int[] v0 = new int[value.Length + 1];
			int[] v1 = new int[value.Length + 1];

			for (int i = 0; i < v0.Length; i++)
			{
				v0[i] = i;
			}

			for (int i = 0; i < s.Length; i++)
			{
				v1[0] = i + 1;

				for (int j = 0; j < value.Length; j++)
				{
					var cost = (s[i] == value[j]) ? 0 : 1;
					// Takes the cheapest of insertion, deletion or substitution; for example,
					// "cat" to "cut" ends at 1.
					v1[j + 1] = Math.Min((v1[j] + 1), Math.Min(v0[j + 1] + 1, v0[j] + cost));
				}

				// Copies the new row back so the next character of s builds on it.
				for (int j = 0; j < v0.Length; j++)
				{
					v0[j] = v1[j];
				}
			}

			return v1[value.Length];
		}
	}
}
