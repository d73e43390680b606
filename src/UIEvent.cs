/*
 * Carries one UI event: its kind, the optional part it came from and an optional payload, with one
 * predicate per kind and a readable ToString.
 */
using UnityEngine;

public class UIEvent
{
	public enum Kind
	{
		singleTap,
		longPress,
		tapDown
	};
	public Kind kind;
	public UIParts parts;
	public object extraData;

	/// <summary>
	/// parts and extra default to null, which ToString prints as empty text.
	/// </summary>
	public static UIEvent create(Kind kind,UIParts parts = null,object extra = null){
		return new UIEvent () {
			kind = kind,
			parts = parts,
			extraData = extra
		};
	}

	public bool singleTapEventp ()
	{
		return kind == Kind.singleTap;
	}

	public bool longPressEventp ()
	{
		return kind == Kind.longPress;
	}
	
	/// <summary>
	/// True for singleTap and longPress only; tapDown is not counted as a touch.
	/// </summary>
	public bool touchEventp ()
	{
		return kind == Kind.longPress || kind == Kind.singleTap;
	}
	
	public bool tapDownEventp (){
		return kind == Kind.tapDown;
	}

	string kindString ()
	{
		switch (kind) {
		case UIEvent.Kind.singleTap:
			return "singleTap";
		case UIEvent.Kind.longPress:
			return "longPress";
		case UIEvent.Kind.tapDown:
			return "tapDown";
		default:
			return "unknown";
		}
	}

	public override string ToString ()
	{
		return string.Format ("UIEvent = kind:{0}" +
		                      " parts:{1}" +
		                      " extraData:{2}", kindString (), parts, extraData);
	}
}
