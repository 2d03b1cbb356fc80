using System;
using System.Collections.Generic;
using System.Linq;

namespace com.dravevik.general.promises {
	/// <summary>
	/// Provides several extension methods.
	/// </summary>
	public static class LinqExts {

		/// <summary>
		/// Returns a new empty <typeparamref name="T"/> sequence. This is an abbreviation for Enumerable.Empty.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static IEnumerable<T> Empty<T>() {
			// Returns a new zero-length array on every call.
			return new T[] { };
		}

		/// <summary>
		/// Iterates over each element of the given enumeration and calls the given action. Returns the
		/// original enumeration.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <param name="fn"></param>
		/// <returns></returns>
		public static IEnumerable<T> Each<T>(this IEnumerable<T> source, Action<T> fn) {
			// Runs eagerly and returns source itself, so a lazy source is enumerated again by
			// whoever uses the result.
			foreach( T element in source ) {
				fn(element);
			}
			return source;
		}

        /// <summary>
        /// Iterates over each element of the given enumeration and calls the given action with
        /// each element and the index counter. Returns the
        /// original enumeration.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="fn"></param>
        /// <returns></returns>
        public static IEnumerable<T> Each<T>(this IEnumerable<T> source, Action<T, int> fn) {
			// The index starts at 0 and follows enumeration order.
			int i = 0;
			foreach (T element in source) {
				fn(element, i);
				i++;
			}
			return source;
		}

        /// <summary>
        /// Unlike Select, this calls fn on every element immediately and returns a materialized
        /// List.
        /// </summary>
        public static IEnumerable<U> SelectEach<T, U>(this IEnumerable<T> source, Func<T, U> fn)
        {
            List<U> convertedList = new List<U>();
            source.Each(s =>
            {
                convertedList.Add(fn(s));
            });
            return convertedList;
        }

	}
}
