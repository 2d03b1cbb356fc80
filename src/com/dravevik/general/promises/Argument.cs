using System;
using System.Diagnostics;
using System.Linq.Expressions;

namespace com.dravevik.general.promises {
	/// <summary>
	/// Debug-only hooks for checking method/constructor parameters. The checks currently do nothing.
	/// </summary>
	public class Argument {

		/// <summary>
		/// Debug-only hook for checking that the parameter matches the given condition.
		/// </summary>
		/// <typeparam name="T">The type of the parameter.</typeparam>
		/// <param name="parameter">The parameter under test.</param>
		/// <param name="condition">The invariant condition.</param>
		[Conditional("DEBUG")]
		public static void Invariant<T>(Expression<Func<T>> parameter, Func<bool> condition) {

		}

		/// <summary>
		/// Debug-only hook for checking the parameter for a <em>null</em> value.
		/// </summary>
		/// <typeparam name="T">The type of the parameter.</typeparam>
		/// <param name="parameter">The actual parameter value.</param>
		[Conditional("DEBUG")]
		public static void NotNull<T>(Expression<Func<T>> parameter) {

		}

		/// <summary>
		/// Debug-only hook for checking the string parameter for <em>null or empty</em> values.
		/// </summary>
		/// <param name="parameter">The actual parameter.</param>
		[Conditional("DEBUG")]
		public static void StringNotNullOrEmpty(Expression<Func<object>> parameter) {

		}

		/// <summary>
		/// Debug-only hook for checking the index parameter.
		/// </summary>
		/// <param name="parameter">The index parameter.</param>
		[Conditional("DEBUG")]
		public static void ArrayIndex(Expression<Func<int>> parameter) {


		}

		/// <summary>
		/// Debug-only hook for checking the index parameter against the array bounds.
		/// </summary>
		/// <param name="parameter">The index parameter.</param>
		/// <param name="maxArrayElements">The length of the array to check bounds.</param>
		[Conditional("DEBUG")]
		public static void ArrayIndex(Expression<Func<int>> parameter, int maxArrayElements) {

		}
	}
}
