/*
 * Text part that drives a TextMesh and MeshRenderer on its own object; awakeInit or startInit
 * creates them when missing, using the global font and material. setText first sets the character
 * size. With a positive width it wraps the text through TextWrap and takes the size from the
 * rendered bounds; otherwise it writes the text unwrapped. A push callback, when set, receives the
 * current text on single tap or long press.
 */
using System;
using UnityEngine;
using LWF.UnityRenderer;

public class TextParts : UIParts
{
	public float width;
	public float height;
	
	#region UIPartsベース
	public override float getWidth ()
	{
		return this.width;
	}
	
	public override float getHeight ()
	{
		return this.height;
	}
	#endregion
	#region Componentベース
	/// <summary>
	/// Awakeイベント。
	/// 初期化。
	/// </summary>
	public override void awakeInit()
	{
		base.awakeInit();
		if (m_textMesh == null)
		{
			createTextMesh ();
		}
	}
	
	/// <summary>
	/// Startイベント
	/// </summary>
	public override void startInit()
	{
		base.startInit();
		if (m_textMesh == null)
		{
			createTextMesh ();
		}
	}
	#endregion

	public TextMesh m_textMesh;
	public MeshRenderer m_meshRenderer;
	
	public virtual void setText(string text, int size, Rect area, float z = -1)
	{
		this.setCharactorSize (size);
		if (area.width > 0)
		{
			int lines = m_wrap.SetTextWithWrap (text, (int)area.width);
			this.width = area.width;
			// Height comes from the rendered bounds after wrapping, and area.height acts as a
			// minimum: bounds of 40 with an area of 60 give 60.
			height = this.m_meshRenderer.bounds.max.y - this.m_meshRenderer.bounds.min.y;
			if (area.height > height)
			{
				height = area.height;
			}
			// The x position is shifted by the wrap offset, so the wrapped block lines up with
			// area.x.
			this.setPosition (new Vector3 (area.x + m_wrap.offsetX, area.y, z));
		} 
		else
		{
			// Without a positive width the text is set as is, and 0 is passed instead of z, so it
			// sits at the parent's z.
			this.setPosition(new Vector3(area.x,area.y, 0));
			this.m_textMesh.text = text;
		}
		
	}
	public virtual void setText(string text, int size, float x, float text_width)
	{
		this.setCharactorSize (size);
		if (text_width > 0)
		{
			m_wrap.SetTextWithWrap (text, (int)text_width);
			this.width = text_width;
			height = this.m_meshRenderer.bounds.max.y - this.m_meshRenderer.bounds.min.y;
			Vector3 parentPos = this.m_textMesh.transform.parent.position;
			Vector3 pos = this.m_textMesh.transform.position;
			// Only x is moved here, to x + wrap offset + parent x; y and z keep their current
			// world values.
			pos.x = x + m_wrap.offsetX + parentPos.x;
			this.m_textMesh.transform.position = pos;
		} 
		else
		{
			this.m_textMesh.text = text;
		}
	}
	public void setColor(Color color)
	{
		this.m_textMesh.color = color;
	}
	public void setPosition(Vector3 pos)
	{
		Vector3 parentPos = this.m_textMesh.transform.parent.position;
		// Offsets are added to the parent's world position, ignoring its rotation and scale:
		// parent (100, 50, 0) and pos (10, -5, -1) give (110, 45, -1).
		this.m_textMesh.transform.position = new Vector3 (pos.x + parentPos.x, pos.y + parentPos.y, pos.z + parentPos.z);
	}
	public void setCharactorSize(int size)
	{
		m_fontSize = size;
		this.m_textMesh.characterSize = Calc.ScalledCharacterSize(m_fontSize);
	}
	public void setTextAlignment(TextAlignment align)
	{
	}

	public void setTextAnchor(TextAnchor anchor)
	{
		this.m_textMesh.anchor = anchor;
	}

	public delegate void TextPushCallback (String text);
	
	/// <summary>
	/// Default size used by createTextMesh until setCharactorSize changes it.
	/// </summary>
	private int m_fontSize = 28;
	private TextWrap m_wrap;
	private TextPushCallback callback = null;
	
	private void createTextMesh()
	{
		this.m_textMesh = this.gameObject.GetComponent<TextMesh>();
		
		if (m_textMesh == null)
			this.m_textMesh = this.gameObject.AddComponent<TextMesh>();
		
		this.m_meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
		
		if (m_meshRenderer == null)
			this.m_meshRenderer = this.gameObject.AddComponent<MeshRenderer>();
		
		this.m_meshRenderer.castShadows = false;
		this.m_meshRenderer.receiveShadows = false;
		
		// The renderer's material list is replaced by the single global font material.
		this.m_textMesh.renderer.materials = new Material[1]{GlobalObject.fontMaterial};
		
		this.m_textMesh.richText = true;
		
		this.m_textMesh.font = GlobalObject.font;
		
		
		this.m_textMesh.characterSize = Calc.ScalledCharacterSize(m_fontSize);
		this.m_textMesh.lineSpacing = 1.0F;
		
		m_wrap = new TextWrap(m_textMesh);
	}

	public void setPushCallback(TextPushCallback func)
	{
		callback = func;
	}

	#region ジェスチャ-検出
	/// <summary>
	/// Raises the single tap event.
	/// </summary>
	/// <param name="pos">Position.</param>
	public override bool onSingleTap(Vector2 pos)
	{
		Debug.Log ("onSingleTap on TextParts" + this.gameObject.name);
		// The tap is claimed only when a callback handles it; without one, false is returned.
		if (callback != null) 
		{
			callback(m_textMesh.text);
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Raises the long press event.
	/// </summary>
	/// <param name="pos">Position.</param>
	public override bool onLongPress(Vector2 pos)
	{
		Debug.Log ("onLongPress on TextParts" + this.gameObject.name);
		if (callback != null) 
		{
			callback(m_textMesh.text);
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion
}
