/// <summary>
/// Callback types for chained playback: one takes no arguments, two receive the movie, label and
/// arguments.
/// </summary>
public delegate void PageChainCallback();
public delegate void ChainStartCallback(LWF.Movie target, string playLabel, object[] args);
public delegate void ChainEndCallback(LWF.Movie target, string playLabel, object[] args);
