/*
 * Exposes two public static strings that any code can read or reassign.
 */
using System;

namespace Renderers
{
	public class Globals
		{
		public Globals()
			{
			}
		public static string Author = "Northwind Labs";
		public static string Version = "1.0";
		}
}
