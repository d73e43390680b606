/*
 * Ticker text part whose width comes from the rendered text bounds. setText applies the size and
 * text and measures again, ignoring area and z; getWidth measures only while width is still zero.
 */
using UnityEngine;

public class UserHomeFeedItemParts : TextParts
{
	public override void awakeInit() {
		base.awakeInit();
	}

	public override void startInit() {
		base.startInit();
	}

	public override float getWidth() {
		if( width == 0 ){
			width = this.m_textMesh.renderer.bounds.size.x;
		}
		return width;
	}

	public override void setText(string text, int size, Rect area, float z) {
		setCharactorSize(size);
		this.m_textMesh.text = text;
		// テキストのサイズはアタッチしているもののサイズ
		width = m_textMesh.renderer.bounds.size.x;
	}
}
