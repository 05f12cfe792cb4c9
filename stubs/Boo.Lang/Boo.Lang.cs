// Stand-in for the Boo runtime (Boo.Lang.dll) as the game's compiled UnityScript calls it: the
// callable type, the Hash table and the runtime helpers for equality, unboxing and concatenation.
using System;
using System.Collections;
using System.Globalization;

namespace Boo.Lang
{
	/// <summary>A callback without arguments; C# method groups and anonymous methods convert to it.</summary>
	public delegate void ICallable();

	public static class CallableExtensions
	{
		/// <summary>Runs the callable, as Boo's ICallable.Call does; it returns nothing.</summary>
		public static object Call(this ICallable f, object[] args)
		{
			f();
			return null;
		}
	}

	public class Hash : Hashtable
	{
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>Value equality that accepts null on either side (a destroyed engine object equals null).</summary>
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == null)
			{
				return rhs == null || rhs.Equals(null);
			}
			return lhs.Equals(rhs);
		}

		/// <summary>Converts a value to the type; Coerce(x, typeof(string)) gives x's string form.</summary>
		public static object Coerce(object value, Type toType)
		{
			return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
		}

		/// <summary>Any boxed number or bool as an int; null throws, as in Boo.</summary>
		public static int UnboxInt32(object value)
		{
			return ((IConvertible)value).ToInt32(CultureInfo.InvariantCulture);
		}

		/// <summary>Any boxed bool or number as a bool; null throws, as in Boo.</summary>
		public static bool UnboxBoolean(object value)
		{
			return ((IConvertible)value).ToBoolean(CultureInfo.InvariantCulture);
		}

		/// <summary>String concatenation.</summary>
		public static string op_Addition(string lhs, object rhs)
		{
			return lhs + rhs;
		}
	}
}
