/*
 * Null-tolerant helpers: IsEquals treats two nulls as equal and otherwise defers to Equals, and
 * Clone returns null for null input.
 */
using System;

namespace MiraTo.D3Viewer.Core.Utility
{
	public class ObjectUtil
	{
		public static bool IsEquals(object obj1, object obj2)
		{
			if (obj1 != null) {
				return obj1.Equals(obj2);
			}
			return obj2 == null || obj2.Equals(obj1);
		}

		public static object Clone(System.ICloneable obj)
		{
			if (obj == null) {
				return null;
			}
			return obj.Clone();
		}

		private ObjectUtil()
		{
		}
	}
}
