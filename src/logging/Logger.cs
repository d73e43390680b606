/*
 * Declares a logging delegate that takes one string.
 */
using UnityEngine;

namespace logging {
	public delegate void debug(string str);
}
