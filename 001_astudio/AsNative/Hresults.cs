/*
 * Names zero as S_OK, the success code that the engine's int-returning calls give back.
 */
using System;

namespace AsNative
{
	public static class Hresults
	{
		public const int S_OK = 0;
	}
}
