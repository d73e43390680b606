/*
 * Draws one LWF bitmap each frame with Unity's Graphics.DrawMesh. It first turns the LWF matrix
 * into a world matrix through the owning FactoryEx, then skips quads that fall outside a fixed
 * 1080x720 area around the origin. Before drawing it asks the factory's CheckTexture for a
 * replacement material, and the callback can swap in that material, build a private mesh for two
 * kinds of replacement, or draw a loading indicator. The key the callback returns is kept and
 * handed back on the next frame so the factory can try that entry first. TextData is the value a
 * text override holds in the factory's text map.
 */
using UnityEngine;
using LWF;

namespace LWF
{
    /// <summary>
    /// Text override value: the string, a fit flag and a line count, passed as they are to a text
    /// renderer's SetText.
    /// </summary>
    public struct TextData
    {
        public string m_text;
        public bool m_isFit;
        public int m_lineCount;
        public TextData(string text,bool is_fit,int line_count)
        {
            m_text = text;
            m_isFit = is_fit;
            m_lineCount = line_count;
        }
    }
}

namespace LWF.DrawMeshRenderer
{
	public class BitmapRendererEx : Renderer
	{
        /// <summary>
        /// Per-bitmap data holding the mesh, material, texture name and height; SetContext can
        /// replace it, and a null context makes Render draw nothing.
        /// </summary>
        public BitmapContext m_context;
        public MaterialPropertyBlock m_property;
        /// <summary>
        /// Scratch matrices reused every frame, so the main draw allocates no new Matrix4x4.
        /// </summary>
        public Matrix4x4 m_matrix;
        public UnityEngine.Matrix4x4 m_renderMatrix;
        public Color m_colorMult;
        public int m_objectId;
        private Movie m_movie;
        private string m_filename;
        private bool isInit;
        /// <summary>
        /// Overwritten from the game object's layer on each Render, so the constructor value
        /// matters only until the first frame.
        /// </summary>
        private int m_layer;
        /// <summary>
        /// Private mesh built on the first face or body replacement, so the context's mesh, which
        /// other renderers can share, is left unchanged.
        /// </summary>
        private UnityEngine.Mesh uniqueMesh;
        private int m_textureId;
        /// <summary>
        /// Map key of the last replacement found; it starts null, so the first lookup walks the
        /// full path.
        /// </summary>
        private string changeTextureKey;
        public BitmapRendererEx(LWF lwf, BitmapContext context,int layer, int objectId, Movie movie,string filename,int textureId) : base(lwf)
        {
            m_context = context;
            m_objectId = objectId;
            m_layer = layer;
            m_movie = movie;
            m_filename = filename;
            m_property = new MaterialPropertyBlock();
            m_matrix = new Matrix4x4();
            m_renderMatrix = new Matrix4x4();
            m_colorMult = new Color();
            isInit = false;
            m_textureId = textureId;
            changeTextureKey = null;
        }

        /// <summary>
        /// Screen area in world units, centered at the origin; only the x and y of a point are
        /// tested against it.
        /// </summary>
        static Rect screenRect = new Rect(-540f, -360f, 1080f, 720f);

        public void SetContext(BitmapContext context)
        {
            m_context = context;
        }

        public override void Render(Matrix matrix, ColorTransform colorTransform,int renderingIndex, int renderingCount, bool visible)
        {
            if (m_context == null || !visible)
            {
                return;
            }
            FactoryEx factory = (FactoryEx)m_context.factory;

            //ゲームオブジェクトの状態でレンダリングしない or 対象オブジェクトが非アクティブならレンダリングしない
            if (!factory.gameObject.activeInHierarchy)
            {
                return;
            }

            // The depth argument counts down as renderingIndex rises, so later-rendered objects
            // get a smaller value; e.g. count 10 and index 3 give 7.
            factory.ConvertMatrix(ref m_matrix, matrix, 1.0f, (renderingCount - renderingIndex), m_context.height);
            UnityRenderer.Factory.MultiplyMatrix(ref m_renderMatrix, factory.gameObject.transform.localToWorldMatrix, m_matrix);

            // Culled quads return before any color or texture work.
            if (checkScreenClipRect(m_renderMatrix, m_context.mesh.bounds.max, m_context.mesh.bounds.min))
            {
                return;
            }

            //デフォルトのマテりアルとメッシュ
            Material material = m_context.material;
            Mesh mesh = m_context.mesh;

            factory.ConvertColorTransform(ref m_colorMult, colorTransform);

            // A fully transparent result skips both the draw and the texture check.
            if (m_colorMult.a <= 0)
            {
                return;
            }

            // With premultiplied textures the tint's RGB must also be scaled by alpha; e.g.
            // (1,0.5,0.5,0.5) becomes (0.5,0.25,0.25,0.5).
            if (m_context.premultipliedAlpha)
            {
                m_colorMult.r *= m_colorMult.a;
                m_colorMult.g *= m_colorMult.a;
                m_colorMult.b *= m_colorMult.a;
            }

            m_property.Clear();
            m_property.AddColor("_Color", m_colorMult);

            m_layer = factory.gameObject.layer;

            // The callback runs only when the factory has a replacement registered for this
            // texture; it writes to the local material and mesh, which the final DrawMesh then
            // uses.
            factory.CheckTexture(m_movie, m_context.textureFileName, (Material material_, string keyname, bool isLoading) =>
            {
                changeTextureKey = keyname;
                // IndexOf(...) > 0 matches only when the substring occurs after the first
                // character of the name, and the name tested is the context's original material.
                if (material.name.IndexOf("story/face01") > 0)
                {
                    material = material_;
                    // These UVs go only to the copy, not to the shared context mesh.
                    Vector2[] faceUv = new Vector2[]
                    {
                        new Vector2(1,1),
                        new Vector2(1,0),
                        new Vector2(0,1),
                        new Vector2(0,0)
                    };
                    // The quad spans x from 0 to the new width and y from the original texture
                    // height down by the new height; e.g. original height 512 and new 256x256 give
                    // corners (256,512), (256,256), (0,512), (0,256).
                    int dMinX = m_context.material.mainTexture.height;
                    int dMaxX = material.mainTexture.width;
                    int dMaxY = material.mainTexture.height;
                    Vector3[] v3 = new Vector3[]
                        {
                            new Vector3(dMaxX,dMinX,0),
                            new Vector3(dMaxX,dMinX - dMaxY,0),
                            new Vector3(0,dMinX,0),
                            new Vector3(0,dMinX - dMaxY,0)
                        };

                    // Only the first face replacement copies triangles and UVs; later frames just
                    // rewrite the vertices.
                    if (uniqueMesh == null)
                    {
                        uniqueMesh = new Mesh();
                        uniqueMesh.vertices = v3;
                        uniqueMesh.uv = faceUv;
                        uniqueMesh.triangles = mesh.triangles;
                    }
                    else
                    {
                        uniqueMesh.vertices = v3;
                    }
                    uniqueMesh.RecalculateBounds();
                    mesh = uniqueMesh;
                }
                else if (material.name.IndexOf("story/body01") > 0)
                {
                    material = material_;
                    Vector2[] uvs = new Vector2[]
                    {
                        new Vector2(1,1),
                        new Vector2(1,0),
                        new Vector2(0,1),
                        new Vector2(0,0)
                    };
                    int dMinX = m_context.material.mainTexture.height;
                    int dMinY = m_context.material.mainTexture.width;
                    int dMaxX = material.mainTexture.width;
                    int dMaxY = material.mainTexture.height;
                    // asp is the width/height of the original texture and bsp that of the
                    // replacement; when they differ, the U range is inset by half the difference
                    // on each side. E.g. original 1000x1000 and replacement 1200x1000 give space
                    // 0.2, so U runs from 0.1 to 0.9.
                    float asp = (float)dMinY / (float)dMinX;
                    float bsp = (float)dMaxX / (float)dMaxY;
                    if (asp != bsp)
                    {
                        float space = bsp - asp;
                        uvs = new Vector2[]
                        {
                            new Vector2(1-space/2,1),
                            new Vector2(1-space/2,0),
                            new Vector2(space/2,1),
                            new Vector2(space/2,0)
                        };
                    }

                    if (uniqueMesh == null)
                    {
                        uniqueMesh = new Mesh();
                        // Vertices are copied from the context mesh once; later frames change only
                        // the UVs.
                        uniqueMesh.vertices = mesh.vertices;
                        uniqueMesh.uv = uvs;
                        uniqueMesh.triangles = mesh.triangles;
                    }
                    else
                    {
                        uniqueMesh.uv = uvs;
                    }
                    uniqueMesh.RecalculateBounds();
                    mesh = uniqueMesh;
                    
                }
                else
                {
                    // While the replacement is still loading, an extra loading mesh is drawn at
                    // the bitmap's center, and the placeholder material is still used for the
                    // bitmap itself.
                    if (isLoading)
                    {
                        Matrix4x4 loadTempMatrix = new Matrix4x4();
                        Matrix4x4 loadRenderMatrix = new Matrix4x4();
                        Matrix tmpLoadMatrix = new Matrix();
                        tmpLoadMatrix.Set(matrix);
                        // X is moved one way and Y the other by half the mesh's bounds, each
                        // scaled by the bitmap's scale, so the indicator sits at the bitmap's
                        // center.
                        tmpLoadMatrix.translateX += ((mesh.bounds.max.x - mesh.bounds.min.x) / 2.0f) * matrix.scaleX;
                        tmpLoadMatrix.translateY -= ((mesh.bounds.max.y - mesh.bounds.min.y) / 2.0f) * matrix.scaleY;
                        factory.ConvertMatrix(ref loadTempMatrix, tmpLoadMatrix, 1.0f, (renderingCount - renderingIndex), m_context.height);
                        UnityRenderer.Factory.MultiplyMatrix(ref loadRenderMatrix, factory.gameObject.transform.localToWorldMatrix, loadTempMatrix);

                        UnityEngine.Graphics.DrawMesh(GlobalObject.LoadingMesh, loadRenderMatrix, GlobalObject.LoadingTexture, m_layer, null, 0, null);
                    }

                    material = material_;
                }
            }, changeTextureKey);

			// Draws with whatever material and mesh the callback left, or with the context
			// defaults if it did not run.
			UnityEngine.Graphics.DrawMesh(mesh, m_renderMatrix, material, m_layer, null, 0, m_property);

		}

        /// <summary>
        /// Returns true when the quad should be culled: no corner lies inside screenRect and its
        /// diagonal span does not exceed the screen size.
        /// </summary>
        private bool checkScreenClipRect(UnityEngine.Matrix4x4 matrix, UnityEngine.Vector3 max,UnityEngine.Vector3 min)
        {
            //四隅の点を求める
            Vector3 topleft = matrix * new UnityEngine.Vector4(min.x, max.y, max.z, 1);
            Vector3 btleft = matrix * new UnityEngine.Vector4(min.x, min.y, max.z, 1);
            Vector3 topright = matrix * new UnityEngine.Vector4(max.x, max.y, max.z, 1);
            Vector3 btright = matrix * new UnityEngine.Vector4(max.x, min.y, max.z, 1);

            //１点でも画面内なら
            if(screenRect.Contains(topleft)||screenRect.Contains(btleft)||screenRect.Contains(topright)||screenRect.Contains(btright))
            {
                return false;
            }

            // A quad larger than the screen can cover it with all four corners outside, so a span
            // wider than 1080 or taller than 720 is kept; e.g. corners at x -600 and 600 give
            // 1200, and the quad is drawn.
            if (UnityEngine.Mathf.Abs(topleft.x - btright.x) > 1080f || UnityEngine.Mathf.Abs(topleft.y - btright.y) > 720f )
            {
                return false;
            }

            return true;
        }
	}
}
