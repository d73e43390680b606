/*
 * Draws LWF text through a Unity TextMesh with word wrapping, fit-to-width scaling and rich-text
 * tags. TextRendererEx creates one hidden GameObject per text and registers itself with the
 * factory under its movie and text name. SetText only records the string and wrap options. The
 * next visible Render runs TextWrap.SetTextWithWrap, converts the LWF matrix and colour, and
 * SetMatrix places, rotates and scales the mesh using the wrap's scale and offset. TextWrap
 * measures rendered bounds character by character and breaks lines at the given width.
 */
using UnityEngine;
using LWF;
using LWF.Format;
using System.Collections.Generic;

namespace LWF {
namespace UnityRenderer {

/// extending text renderer for using original UI text style
public class TextRendererEx : Renderer {
	public GameObject m_gameObject;
	public TextMesh m_textMesh;
	public MeshRenderer m_meshRendererComponent;
	private bool isInit;
	private TextWrap m_textWrap;
	private TextContext m_context;
	private Matrix4x4 m_matrix;
	private Matrix4x4 m_renderMatrix;
	private int m_fontSize;
	private Format.Text m_textFormat;
	private Text m_text;
	private string m_textName;
	/// <summary>
	/// True when the renderer factory is a CombinedMeshRenderer.FactoryEx; then every text uses one
	/// fixed z offset instead of its rendering order.
	/// </summary>
	private bool m_shouldBeOnTop;
	private float m_zOffset;

	private Movie m_movie;

	private string m_settext;
	private Matrix m_baseMatrix;
	private bool isActiveSet;

	public TextRendererEx(LWF lwf, string textName, TextContext context, Format.Text textHeader, Text text) : base(lwf) {

		m_context = context;
		m_textFormat = textHeader;
		m_text = text;
		m_textName = textName;

		m_matrix = new Matrix4x4();
		m_renderMatrix = new Matrix4x4();

		m_gameObject = new GameObject( "lwf_text_" + m_text.parent.name + "." + textName );
		m_gameObject.transform.parent = context.parent.transform;
		m_textMesh = (TextMesh)m_gameObject.AddComponent( typeof(TextMesh) );
		m_textMesh.name = textName;
		m_meshRendererComponent = (MeshRenderer)m_gameObject.GetComponent( typeof(MeshRenderer) );
		if( m_meshRendererComponent == null ) {
			m_meshRendererComponent = (MeshRenderer)m_gameObject.AddComponent( typeof(MeshRenderer) );
		}
		m_meshRendererComponent.castShadows    = false;
		m_meshRendererComponent.receiveShadows = false;
		m_textMesh.renderer.materials = new Material[]{ GlobalObject.GetFontMaterial() };

		m_textWrap = new TextWrap( m_textMesh );
		TextProperty tp = lwf.data.textProperties[textHeader.textPropertyId];
		m_fontSize = tp.fontHeight;
		// The low two bits of align pick the style: 0 is left, 1 right and 2 center, while 3 falls
		// to the default left branch.
		switch( tp.align & 0x03 ) {
		case 0:
		default:
			m_textWrap.Alignment = TextAlignment.Left;
			m_textMesh.anchor    = TextAnchor.UpperLeft;
			m_textMesh.alignment = TextAlignment.Left;
			break;
		case 1:
			m_textWrap.Alignment = TextAlignment.Right;
			m_textMesh.anchor    = TextAnchor.UpperRight;
			m_textMesh.alignment = TextAlignment.Right;
			break;
		case 2:
			m_textWrap.Alignment = TextAlignment.Center;
			m_textMesh.anchor    = TextAnchor.UpperCenter;
			m_textMesh.alignment = TextAlignment.Center;
			break;
		}
		m_textMesh.font       = GlobalObject.GetFont();
		m_textMesh.richText   = true;
		m_textMesh.characterSize = Calc.ScalledCharacterSize( m_fontSize );
		m_textMesh.text       = string.Empty;
		m_textMesh.color      = m_context.color;
		
		// Leading is added relative to font height, so fontHeight 20 and leading 4 give 1.2 + 0.2
		// = 1.4.
		m_textMesh.lineSpacing = 1.2f + (float)tp.leading / (float)m_fontSize;

		m_gameObject.layer = context.factory.gameObject.layer;

		CombinedMeshRenderer.FactoryEx factory = lwf.rendererFactory as CombinedMeshRenderer.FactoryEx;
		if( factory != null ) {
			m_shouldBeOnTop = true;
			m_zOffset       = Mathf.Abs( factory.zRate );
		}

		m_movie = m_text.parent;
		IRenderFactoryEx f = m_context.factory as IRenderFactoryEx;
		// Registers under the parent movie and text name; Destruct removes the same key, so both
		// must use these fields unchanged.
		f.SetTextRenderer( m_movie, m_textName, this );

		m_gameObject.name = "lwf_text_" + Calc.GetFullName(m_text.parent) + "." + m_textName;
		m_gameObject.SetActive( false );
	}

	public override void Render( Matrix matrix, ColorTransform colorTransform, int renderingIndex, int renderingCount, bool visible ) {

		if( m_context == null || !visible ) {
			m_gameObject.SetActive( false );
			return;
		}
		m_gameObject.SetActive( true );

		m_baseMatrix = matrix;

		// Wrapping is deferred to here, so a text set while hidden is laid out on its first
		// visible frame, and repeated SetText calls between frames wrap only once.
		if (isActiveSet) {
			m_textWrap.SetTextWithWrap(m_settext, m_textFormat.width);
			isActiveSet = false;
		}

		float scale = 1f;
		if( m_context.systemFontRenderer != null ) {
			scale /= m_lwf.scaleByStage;
		}

		IRenderFactoryEx f = m_context.factory as IRenderFactoryEx;

		// The z argument is the fixed offset for on-top text, otherwise renderingCount −
		// renderingIndex, so 10 − 3 gives 7 and later items get smaller values.
		m_context.factory.ConvertMatrix( ref m_matrix, matrix, scale, m_shouldBeOnTop ? m_zOffset : renderingCount - renderingIndex, 0f );
		UnityEngine.Color c = new UnityEngine.Color();
		m_context.factory.ConvertColorTransform( ref c, colorTransform );
		m_textMesh.color = m_context.color * c;

		SetMatrix();

	}

	public void SetMatrix()
	{
		if (m_baseMatrix == null) {
			return;
		}
		Factory.MultiplyMatrix ( ref m_renderMatrix, m_context.parent.transform.localToWorldMatrix, m_matrix );
		float posX = m_renderMatrix.m03;
		float posY = m_renderMatrix.m13;
		float posZ = m_renderMatrix.m23;

		// With fontSize 20 and wrap scale 0.5, lineOffset is −5 and wordOffset is (20 − 10)/2 = 5,
		// so y moves by −10 in total; at scale 1, wordOffset is 0.
		float lineOffset = (-1.0f*m_fontSize)*0.25f;
		float wordOffset = (m_fontSize - m_fontSize*m_textWrap.scale)/2.0f;

		// The wrap offset is scaled by the LWF x scale and by the fit scale; TextWrap sets it to 0
		// whenever it shrinks text.
		float offsetX = m_textWrap.offsetX * m_baseMatrix.scaleX * m_textWrap.scale;

		if( m_textWrap.scale == 1f ) {
			switch( m_textWrap.Alignment ) {
			case TextAlignment.Left:
			default:
				m_textMesh.anchor = TextAnchor.UpperLeft;
				m_textMesh.alignment = TextAlignment.Left;
				break;
			case TextAlignment.Right:
				m_textMesh.anchor = TextAnchor.UpperRight;
				m_textMesh.alignment = TextAlignment.Right;
				break;
			case TextAlignment.Center:
				m_textMesh.anchor = TextAnchor.UpperCenter;
				m_textMesh.alignment = TextAlignment.Center;
				break;
			}
		}else {
			m_textMesh.anchor = TextAnchor.UpperLeft;
			m_textMesh.alignment = TextAlignment.Left;
		}

		m_textMesh.transform.position   = new Vector3( posX + offsetX, posY + lineOffset - wordOffset, posZ );
		m_textMesh.transform.localRotation = Quaternion.Euler( 0f, 0f, Mathf.Atan2( -m_baseMatrix.skew1, m_baseMatrix.scaleX ) * Mathf.Rad2Deg );
		m_textMesh.transform.localScale = new Vector3( m_baseMatrix.scaleX*m_textWrap.scale, m_baseMatrix.scaleY*m_textWrap.scale, 1f );
	}
	
	public override void Destruct() {
		IRenderFactoryEx f = m_context.factory as IRenderFactoryEx;
		f.RemoveTextRenderer( m_movie, m_textName, this );

		if( m_context != null ) {
			m_context.Destruct();
		}
		base.Destruct();

		UnityEngine.Object.Destroy( m_gameObject );
		m_textMesh    = null;
		m_gameObject = null;
	}
		
	public void SetText( string text, bool is_fit = false, int line_count = 1 ) {

		// Identical text with the same fit flag and line count returns early, so per-frame calls
		// with unchanged values cause no re-wrap.
		if( m_settext != null ) {
			if (m_settext.Equals(text) && 
				m_textWrap.is_fit == is_fit &&
				m_textWrap.line_count == line_count) {
				return;
			}
		}

		m_textWrap.is_fit = is_fit;
		m_textWrap.line_count = line_count;
		isActiveSet = true;
		m_settext = string.Copy(text);
	}
	
}

/// word wraping
public class TextWrap {
	/// <summary>
	/// Prefixes of rich-text tags; a tag starting with one of these is copied to the output but
	/// never counted toward line width.
	/// </summary>
	private static readonly string[] s_escapeStrings = {
		"<b>",
		"</b>",
		"<i>", 
		"</i>",
		"<size",
		"</size>",
		"<color",
		"</color>",
		"<material",
		"</material>",
		"<quad"
	};
	
	private float m_scale = 1f;
	/// <summary>
	/// Characters that must not begin a line, loaded once from the text resource
	/// "ui_stratatlinechara" and shared by all instances.
	/// </summary>
	private static string s_at_start_of_line_character = null;
	public bool is_fit = false;
	public int line_count = 1;
	
	
	public TextAlignment Alignment;

	private float m_offsetX;
	public float offsetX { get { return m_offsetX; } }

	private Dictionary<char,float> m_dict;
	private TextMesh m_textMesh;
	private UnityEngine.Renderer m_renderer;
	public float scale { get { return m_scale; } }

	public TextWrap( TextMesh tm ) {
		m_textMesh     = tm;
		m_renderer     = tm.renderer;
		m_dict         = new Dictionary<char, float>();
		Alignment      = TextAlignment.Left;
		if( s_at_start_of_line_character == null ) {
			GetText gt = new GetText("ui_stratatlinechara");
			s_at_start_of_line_character = gt["CHARACTORS"].ToString(null);
		}
	}

	public int SetTextWithWrap( string text, int width ) {

		int line = 0;
		/////////////////////

		float s = 1.0f / m_renderer.gameObject.transform.lossyScale.x;

		m_scale = 1f;
		if( is_fit && line_count <= 1 ) {

			m_textMesh.text = text;
			float w = (m_renderer.bounds.max.x - m_renderer.bounds.min.x) * s;

			if( width < w ) {
				m_scale = (float)width / w;
				m_offsetX = 0f;
			}

		}else {
	
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			char[] ca = text.ToCharArray();
			float t = 0f;
			string tt = string.Empty;
	
			int fit_line = 0;
			for( int i = 0; i < ca.Length; i++ ) {

				char c = ca[i];
				tt += c;

//				*** エスケープシーケンスを数えないように変更 ***
				if(c == '<') {
					// Scans from '<' to the first '>' or newline; an unclosed or unknown tag is
					// measured as ordinary characters.
					int j = 0;
					string escapeString = string.Empty;
					bool end = false;
					for(; i+j < ca.Length; j++) {
						escapeString += ca[i+j];
						if(ca[i+j] == '>') {
							end = true;
							break;
						}else if(ca[i+j] == '\n') {
							break;
						}
					}
					if(end) {
						end = false;
						// エスケープ文字の場合
						for(int a = 0; a < s_escapeStrings.Length; a++) {
							if(escapeString.IndexOf(s_escapeStrings[a]) == 0) {
								end = true;
								break;
							}
						}
						if(end) {
							sb.Append(escapeString);
							i += j;
							continue;
						}
					}
				}

				m_textMesh.text = tt;
				t = m_textMesh.renderer.bounds.size.x * s;

				// 改行
				if( ca[i] == '\n' ) {
					fit_line++;
					// Once the allowed line count is reached in fit mode, further newlines are not
					// copied and the line keeps growing, to be shrunk afterwards.
					if( is_fit && fit_line >= line_count ) {
						continue;
					}
					tt = string.Empty;
				}else if( ca[i] == ' ' ) {
					if( tt.Length <= 1 ) {
						tt = string.Empty;
						continue;
					}
		
				// 横幅制限を超えたので改行する
				}else if( t >= width ) {
					// If the overflowing character may not begin a line, preceding characters are
					// pulled back out of sb until one that may begin a line, and they move to the
					// new line with it.
					if( s_at_start_of_line_character.IndexOf( c.ToString() ) >= 0 ) {
						string moji = string.Empty;
						// 先頭に来てはいけない文字が見つかったら、行末へ移動する
						for( int j = i - 1; j > 0; j-- ) {
							sb.Remove( sb.Length - 1, 1 );
							moji = ca[j].ToString() + moji;
							if( s_at_start_of_line_character.IndexOf( ca[j] ) < 0 ) {
								break;
							}
						}
						fit_line++;
						if( !is_fit || (is_fit && fit_line < line_count )) {
							sb.AppendLine();
						}
						tt = moji + c;
						sb.Append( moji );
					}else {
						fit_line++;
						if( !is_fit || (is_fit && fit_line < line_count )) {
							sb.AppendLine();
						}
						tt = c.ToString();
					}
				}
	
				sb.Append( c );
			}
	
			m_textMesh.text = sb.ToString();
			float w = m_renderer.bounds.size.x * s;
			// Shrinks only in fit mode when the wrapped text is still wider than width and the
			// line limit was reached, so width 300 and w 400 give 0.75.
			if( is_fit && w > width && fit_line >= line_count ) {
				m_scale = w > width ? (float)width / w : 1f;
				m_offsetX = 0f;
			}
		}
	
		// At full scale the offset follows alignment, so width 300 gives 150 when centred and 300
		// when right-aligned; shrunk text uses 0.
		if(m_scale == 1f) {
			if (Alignment == TextAlignment.Right) {
				m_offsetX = width;
			} else if (Alignment == TextAlignment.Center) {
				m_offsetX = width / 2f;
			} else {
				m_offsetX = 0f;
			}
		}else {
			m_offsetX = 0f;
		}
		
		return line + 1;
		
	}
}
}
}
