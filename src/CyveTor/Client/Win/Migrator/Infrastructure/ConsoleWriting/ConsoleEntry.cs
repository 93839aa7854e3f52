/*
 * Models timestamped console messages as a closed set of variants: the private constructor lets
 * only nested types such as Error, Info and Progress derive, and each renders itself through
 * ToConsoleString.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
  public class ConsoleEntry
  {
	private ConsoleEntry()
	{
	}

	/// <summary>
	/// Stamped in UTC when each entry is constructed.
	/// </summary>
	public DateTime CreateDate { get; } = DateTime.UtcNow;

	public virtual string ToConsoleString() => string.Empty;

	public class Error : ConsoleEntry
	{
	  public string Message { get; }
	
	  public Error(string message)
	  {
		Message = message;
	  }

	  public override string ToConsoleString() => Message;
	}
	
	public class Info : ConsoleEntry
	{
	  public string Message { get; }
	
	  public Info(string message)
	  {
		Message = message;
	  }

	  public override string ToConsoleString() => Message;
	}
  
	public class Progress : ConsoleEntry
	{
	  public int Value { get; }
  
	  public Progress(int value)
	  {
		Value = value;
	  }

	  /// <summary>
	  /// A value of 42 renders as "42%".
	  /// </summary>
	  public override string ToConsoleString() => Value + "%";
	}
  }
}
