/*
 * Device check whose IsIpad always returns false.
 */
using UnityEngine;

namespace Rennotra
{
	public static class Device
	{
		public static bool IsIpad()
		{
			return false;
		}
	}
}
