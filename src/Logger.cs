/*
 * Defines log levels ordered NONE to DEBUG and a static Logger whose four methods have empty
 * bodies, so calls discard their arguments.
 */
using UnityEngine;
	
/*
 * ログレベル
 */
enum LoggerLevel {
	NONE,
	ERROR,
	WARN,
	INFO,
	DEBUG
}

class Logger
{
	
	public static LoggerLevel Level = LoggerLevel.DEBUG;
	public static string[] RingBuffer = new string[1];
	public static int BufferIndex = 0;
	
	public static void debug(string format, params object[] param)
	{
	}
	
	public static void info(string format, params object[] param)
	{
	}
	
	public static void warn(string format, params object[] param)
	{
	}
	
	public static void error(string format, params object[] param)
	{
	}
}
/*
 * ソース終わり
 */
