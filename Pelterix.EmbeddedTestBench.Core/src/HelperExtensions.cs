using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelterix.EmbeddedTestBench.Core
{
    public static class HelperExtensions
    {
        /// <summary>
        /// Filter the values of the input according to the output .
        /// </summary>
        /// <remarks>
        /// <para>
        /// The input value will be filtered against the output.
        /// Therefore the output value must be a subset of the input value.
        /// </para>
        /// <para>
        /// If TOutput cannot be assigned to TInput, no exception will be thrown,
        /// the enumeration simply will be empty.
        /// </para>
        /// </remarks>
        /// <typeparam name="TInput"> The interface to filter for. </typeparam>
        /// <typeparam name="TOutput"> The type to filter for.</typeparam>
        /// <param name="inputs"> The inputs to filter.</param>
        public static IEnumerable<TOutput> Filter<TInput, TOutput>(this IEnumerable<TInput> inputs)
            where TOutput : TInput
        {
            // The null check runs when Filter is called, not when the result is enumerated,
            // because the method returns a query instead of using yield.
            if (inputs is null) { throw new ArgumentNullException(nameof(inputs)); }

            // Null elements fail the is test and are dropped, so the Cast that follows never
            // throws.
            return (from x in inputs where (x is TOutput) select x).Cast<TOutput>();
        }
    }
}
