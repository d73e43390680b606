// Stand-in for the LWF animation runtime: the records of LWF data that the game's renderers read.
namespace LWF.Format
{
	public class Bitmap
	{
		public int matrixId;
		public int textureFragmentId;
	}

	public class BitmapEx
	{
		public int matrixId;
		public int textureFragmentId;
		public float u;
		public float v;
		public float w;
		public float h;
	}

	public class Text
	{
		public int nameStringId;
		public int textPropertyId;
		public int width;
	}

	public class TextProperty
	{
		public int fontHeight;
		public int align;
		public int leading;
	}

	public class TextureFragment
	{
		public int textureId;
		public string filename;
	}

	public class Texture
	{
		public string filename;
		public int format;
	}
}
