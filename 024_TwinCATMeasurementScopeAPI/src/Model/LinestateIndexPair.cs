/*
 * Pairs a sample index with its line, mark and fill states, storing the given array without
 * copying it.
 */
using System;

namespace TwinCAT.Measurement.Scope.API.Model
{
	public class LinestateIndexPair
	{
		public Linestate[] LineState;
		public int Index;

		public LinestateIndexPair(int index, params Linestate[] lst)
		{
			LineState = lst;
			Index = index;
		}
	}
}
