/*
 * Builds LWF renderers and holds the per-instance overrides they consult: text values and
 * replacement materials. Each is keyed by a movie's full dotted name plus ":" plus an item name,
 * or by the item name alone. Text lookups try path prefixes from the first segment outward,
 * texture lookups go from the full path inward, and both fall back to the bare name. A texture is
 * looked up only once its name, or its path-qualified key, is in changeTextures. UnloadTextures
 * and ReloadTextures pair up under m_isUnloadTexture: unloading records each material's name in
 * TextureNameMap, and reloading restores the contexts, reloads those names, then clears the
 * record.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LWF.UnityRenderer;
using System.Linq;

namespace LWF.DrawMeshRenderer
{
    public class FactoryEx : Factory,IRenderFactoryEx
    {
        /// <summary>
        /// True between UnloadTextures and ReloadTextures; each of those returns early if called
        /// twice in a row.
        /// </summary>
        private bool m_isUnloadTexture;

        /// <summary>
        /// Renderers registered per key; one key can hold several, without duplicates.
        /// </summary>
        public Dictionary<string, List<UnityRenderer.TextRendererEx>> TextRendererMap = new Dictionary<string, List<UnityRenderer.TextRendererEx>>();

        public readonly Dictionary<string,TextData> TextMap = new Dictionary<string, TextData>();

        public readonly Dictionary<string, Material> TextureMap = new Dictionary<string, Material>();

        /// <summary>
        /// Maps each key to a material name; it is filled while textures are unloaded and read by
        /// ReloadTextures, and every key in it must also exist in TextureMap when reload runs, or
        /// the lookup there throws.
        /// </summary>
        private Dictionary<string, string> TextureNameMap = new Dictionary<string, string>();
        /// <summary>
        /// Names whose replacements are still loading; CheckTexture passes membership to its
        /// callback as the loading flag.
        /// </summary>
        private List<string> asyncLoadingTextures = new List<string>();
        /// <summary>
        /// Gate for CheckTexture, holding bare texture names or path-qualified keys; duplicates are
        /// allowed.
        /// </summary>
        private List<string> changeTextures = new List<string>();

        private Matrix4x4 localToWorldMatrix = new Matrix4x4();

        public FactoryEx(Data data, GameObject gObj,float zOff=0, float zR=1, int rQOff=0, Camera cam=null, string texturePrfx="", string fontPrfx="", Func<string, Texture2D> textureLdr=null, Action<Texture2D> textureUnldr=null) : base(data, gObj,zOff, zR, rQOff, cam, texturePrfx, fontPrfx, textureLdr, textureUnldr)
        {
            m_isUnloadTexture = false;
        }

        //---------------ロード中に解放されてしまったロードしなおすために作成----------------------
        public void RemoveReloadTextureNameMap(string key)
        {
            if (TextureNameMap.ContainsKey(key))
            {
                TextureNameMap.Remove(key);
            }
        }

        public Dictionary<string,List<UnityRenderer.TextRendererEx>> GetTextRendererMap()
        {
            return TextRendererMap;
        }
        public Dictionary<string, Material> GetTextureMap()
        {
            return TextureMap;
        }

        public Dictionary<string, TextData> GetTextMap()
        {
            return TextMap;
        }

        /// <summary>
        /// Builds keys from growing prefixes, so the shortest matching path wins. E.g. path
        /// "root.menu" and name "title" try "root:title", then "root.menu:title", then "title". The
        /// callback runs at most once, and not at all when nothing matches.
        /// </summary>
        public void CheckSetText(Movie movie,string name, CheckSetTextDelegate callback)
        {
              
            var path = Calc.GetFullName(movie);
            TextData tData;
            StringBuilder dotKey = new StringBuilder();
            string[] arr = path.Split('.');
            for(var i=0;i<arr.Length;i++)
            {
                dotKey.Append(arr[i]);
                if(TextMap.TryGetValue(dotKey+":"+name,out tData))
                {
                    callback(tData);
                    return;
                }
                dotKey.Append(".");
            }
            
            if (TextMap.TryGetValue(name, out tData))
            {
                callback(tData);
            }
        }

        public void SetTextRenderer(Movie movie, string name, UnityRenderer.TextRendererEx textRenderer)
        {
 

            var key = Calc.GetFullName(movie);
            // An empty full name gives the bare name, matching the fallback key used in lookups.
            var mapKey = string.IsNullOrEmpty(key) ? name : key + ":" + name;

            if (TextRendererMap.ContainsKey(mapKey))
            {
                var list = TextRendererMap[mapKey];
                if (!list.Contains(textRenderer))
                {
                    list.Add(textRenderer);
                }
            }
            else
            {
                var list = new List<UnityRenderer.TextRendererEx>();
                list.Add(textRenderer);
                TextRendererMap[mapKey] = list;
            }

            // Applies any stored text at once, so a renderer created after the text was set still
            // shows it.
            CheckSetText(movie, name, (text) =>
            {
                textRenderer.SetText(text.m_text,text.m_isFit,text.m_lineCount);
            });
        }

        public void RemoveTextRenderer(Movie movie, string name, UnityRenderer.TextRendererEx textRenderer)
        {

            var key = Calc.GetFullName(movie);
            var mapKey = string.IsNullOrEmpty(key) ? name : key + ":" + name;

            if (TextRendererMap.ContainsKey(mapKey))
            {
                var list = TextRendererMap[mapKey];
                if (list.Contains(textRenderer))
                {
                    list.Remove(textRenderer);
                }
            }
        }

        public void CheckTexture(Movie movie, string targetFilename, CheckImagePoolDelegate callback,string keyname)
        {
            // The movie's full name joined to the file name by ":" gives the path-qualified key
            // checked against changeTextures.
            var key = Calc.GetFullName(movie)+":"+targetFilename;

            if (!changeTextures.Contains(targetFilename)&&!changeTextures.Contains(key))
            {
                return;
            }

            Material material;

            //チェンジテクスチャ対策
            if (keyname != null)
            {
                if (TextureMap.TryGetValue(keyname, out material))
                {
                    callback(material, keyname, asyncLoadingTextures.Contains(targetFilename));
                    return;
                }
            }
            string mapKey;
            var dotKey = Calc.GetFullNameList(movie);
            // Walks from the full path toward the root, so the deepest match wins; e.g. the list
            // [root, menu] and file "a.png" try "root.menu:a.png", then "root:a.png", then
            // "a.png".
            for (int i = dotKey.Count, j = 0; j < i; j ++)
            {
                mapKey = String.Join(".", dotKey.ToArray());
                mapKey = mapKey + ":" + targetFilename;
                if (TextureMap.TryGetValue(mapKey, out material))
                {
                    callback(material,mapKey, asyncLoadingTextures.Contains(targetFilename));
                    return;
                }
                // Shortens the list by removing the value of its last segment; List.Remove drops
                // the first entry equal to that value.
                dotKey.Remove(dotKey[dotKey.Count - 1]);
            }

            if (TextureMap.TryGetValue(targetFilename, out material))
            {
                callback(material, targetFilename, asyncLoadingTextures.Contains(targetFilename));
            }
        }

        /// <summary>
        /// The loading flag is set only when the replacement is a download path, but the default
        /// name is always registered as changeable.
        /// </summary>
        public void AddAsyncLoadingTexture(string name,string defname,string replacename)
        {
            if (GlobalObject.Disk.isDownloadPath(replacename))
            {
                asyncLoadingTextures.Add(name);
            }
            changeTextures.Add(defname);
        }

        public void AddChangeTextures(string defname)
        {
            changeTextures.Add(defname);
        }

        public void RemoveAsyncLoadingTexture(string name)
        {
            asyncLoadingTextures.Remove(name);
        }

        public override void BeginRender(LWF lwf)
        {
            base.BeginRender(lwf);
        }

        public override void EndRender(LWF lwf)
        {
            base.EndRender(lwf);
        }

        public override Renderer ConstructText(LWF lwf,int objectId,Text text)
        {
            var context = GetTextContext(objectId, text);
            // The key is the text's name, taken from the string table through its nameStringId;
            // the lookup uses text.objectId rather than the objectId argument.
            string key =lwf.data.strings[lwf.data.texts[text.objectId].nameStringId];
            return new UnityRenderer.TextRendererEx(lwf,key,context,lwf.data.texts[text.objectId],text);
        }

        public override Renderer ConstructBitmap(LWF lwf,int objectId,Bitmap bitmap)
        {
            return constructBitmap(lwf, objectId, bitmap.parent, m_bitmapContexts[objectId]);
        }

        public override Renderer ConstructBitmapEx(LWF lwf, int objectId, BitmapEx bitmap)
        {
            return constructBitmap(lwf, objectId, bitmap.parent, m_bitmapExContexts[objectId]);
        }

        private Renderer constructBitmap(LWF lwf, int objectId, Movie movie,BitmapContext context)
        {
            // Detects BitmapEx by reference: the context must be the very object stored for this
            // id in m_bitmapExContexts, and the length check keeps larger plain-bitmap ids from
            // indexing past that array.
            bool isEx = objectId < m_bitmapExContexts.Length && context == m_bitmapExContexts[objectId];
            int fragmentId = isEx ? lwf.data.bitmapExs[objectId].textureFragmentId : lwf.data.bitmaps[objectId].textureFragmentId;
            
            var textureFragment = lwf.data.textureFragments[fragmentId];
            string filename = textureFragment.filename;
            // The layer comes from the factory of the given context, whether Bitmap or BitmapEx.
            int layer = context.factory.gameObject.layer;


            int textureId = textureFragment.textureId;

            var render = new BitmapRendererEx(lwf, context, layer, objectId, movie, filename,textureId);
            return render;
        }

        private string getLocalName(LWF lwf,string targetFilename)
        {
            return lwf.name + ":" + targetFilename;
        }

        public void ReloadTextures(LWF lwf)
        {
            // Does nothing unless UnloadTextures ran first.
            if (!m_isUnloadTexture)
            {
                return;
            }
            Data data = lwf.data;
            for (int i = 0; i < data.bitmaps.Length; i++)
            {
                var bitmap = data.bitmaps[i];
                // Bitmaps without a texture fragment (-1) are skipped.
                if (bitmap.textureFragmentId == -1)
                {
                    continue;
                }
                
                // Plain bitmaps reload through a BitmapEx covering the whole fragment (u and v 0,
                // w and h 1), with negative ids so they differ from BitmapEx ids; e.g. bitmap 0
                // uses -1 and bitmap 4 uses -5.
                int objectId = -(i + 1);
                var bitmapEx = new Format.BitmapEx();
                bitmapEx.matrixId = bitmap.matrixId;
                bitmapEx.textureFragmentId = bitmap.textureFragmentId;
                bitmapEx.u = 0.0f;
                bitmapEx.v = 0.0f;
                bitmapEx.w = 1.0f;
                bitmapEx.h = 1.0f;
                m_bitmapContexts[i].ReloadTexture(this, data, bitmapEx, objectId);
            }

            for (int i = 0; i < data.bitmapExs.Length; i++)
            {
                var bitmap = data.bitmapExs[i];
                if (bitmap.textureFragmentId == -1)
                {
                    continue;
                }
                m_bitmapExContexts[i].ReloadTexture(this, data, bitmap, i);
            }

            // Replacement materials are reloaded by the names recorded at unload, then the record
            // is cleared so a later unload starts fresh.
            foreach (var map in TextureNameMap)
            {
                ReloadTextureCore(map.Key, map.Value);
            }
            TextureNameMap.Clear();
            m_isUnloadTexture = false;
        }

        private void ReloadTextureCore(string key,string texturename)
        {
            // A placeholder entry holds no real material, so a whole material is loaded into the
            // map; otherwise only the texture is loaded into the existing material.
            if (TextureMap[key] == LWFObjectEx.loadingMat || TextureMap[key] == LWFObjectEx.transMat)
            {
                GlobalObject.Disk.LoadMaterialAsync((mat) =>
                {
                    TextureMap[key] = mat;
                }, texturename, ".png", TextureMap[key]);
            }
            else
            {
                GlobalObject.Disk.LoadTextureAsync((texture) =>
                {
                    // The entry may have become a placeholder before the load finished, and in
                    // that case the texture is not assigned.
                    if (TextureMap[key] != LWFObjectEx.loadingMat && TextureMap[key] != LWFObjectEx.transMat)
                    {
                        TextureMap[key].mainTexture = texture;
                    }
                }, texturename, ".png", TextureMap[key]);
            }
        }

        public void UnloadTextures(LWF lwf)
        {
            if (m_isUnloadTexture)
            {
                return;
            }
            // Drops the pending async callbacks registered against each material before the
            // textures are released.
            foreach (var IEnumerator in TextureMap)
            {
                Material removeMaterial = IEnumerator.Value;
                GlobalObject.Disk.removeAsyncCallbacks(removeMaterial);


            }
            m_isUnloadTexture = true;
            for (var i = 0; i < m_bitmapContexts.Length; i++)
            {
                if (m_bitmapContexts[i] != null)
                {
                    m_bitmapContexts[i].UnloadTexture();
                }
            }
            for (var i = 0; i < m_bitmapExContexts.Length; i++)
            {
                if (m_bitmapExContexts[i] != null)
                {
                    m_bitmapExContexts[i].UnloadTexture();
                }
            }

            TextureNameMap.Clear();
            // Records each key's material name for ReloadTextures; placeholder materials keep
            // their texture, while others have mainTexture cleared before that texture is
            // unloaded.
            foreach (var IEnumerator in TextureMap)
            {
                TextureNameMap.Add(IEnumerator.Key,IEnumerator.Value.name);
                if (IEnumerator.Value != LWFObjectEx.loadingMat && IEnumerator.Value != LWFObjectEx.transMat)
                {
                    Texture2D texture = IEnumerator.Value.mainTexture as Texture2D;
                    IEnumerator.Value.mainTexture = null;
                    if (texture != null)
                    {
                        GlobalObject.Disk.UnloadTexture(texture);
                    }
                }
            }
        }

        public void SetLocalToWolrdMatrix(Matrix4x4 matrix)
        {
            // Copies all four columns into the stored matrix.
            for (int i = 0; i < 4; i++)
            {
                localToWorldMatrix.SetColumn(i, matrix.GetColumn(i));
            }
        }

        public Matrix4x4 GetLocalToWolrdMatrix()
        {
            return localToWorldMatrix;
        }

        public void SetTextureNameMap(string key,string name)
        {
            // Records only while unloaded, so a material assigned in that state is reloaded later;
            // outside that state the call is ignored, and an existing key is overwritten.
            if (m_isUnloadTexture)
            {
                if (!TextureNameMap.ContainsKey(key))
                {
                    TextureNameMap.Add(key, name);
                }
                else
                {
                    TextureNameMap[key] = name;
                }
            }
        }
        public bool isUnloadTexture()
        {
            return m_isUnloadTexture;
        }
    }
}
