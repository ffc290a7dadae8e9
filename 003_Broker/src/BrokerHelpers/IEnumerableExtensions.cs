/*
 * Collects, from a tree of elements, every element passing selectorFunction: first the matches in
 * source, then, for each element in order, the matches found recursively among its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Broker.BrokerHelpers
{
    internal static class IEnumerableExtensions
    {
	    public static IEnumerable<TSource> Map<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> selectorFunction, Func<TSource, IEnumerable<TSource>> getChildrenFunction)
		{
			IEnumerable<TSource> tmp = source.Where(selectorFunction);
			foreach (var element in source)
			{
				tmp = tmp.Concat(Map(getChildrenFunction(element), selectorFunction, getChildrenFunction));
			}
			return tmp;
		}
	}
}
