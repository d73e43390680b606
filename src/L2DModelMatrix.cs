/// <summary>
/// Positions a model of fixed unscaled size through the inherited translate and scale calls. Edge
/// and center placement multiply that size by the current scale and translate by the target minus
/// the scaled extent. For example, width 2 at scale 0.5 gives 1, so right(3) calls translateX(2).
/// </summary>
public class L2DModelMatrix:L2DMatrix44
{
	private float width;

	private float height;

	public L2DModelMatrix(float w,float h)
	{
		width=w;
		height=h;
	}
	

	public void  setPosition( float  x,  float  y)
	{
		translate(x,y);
	}

	public void  setCenterPosition( float  x,  float  y)
	{
		float w=width*getScaleX();
		float h=height*getScaleY();
		translate(x-w/2,y-h/2);
	}
	
	public void  top( float  y)
	{
		setY(y);
	}
	
	public void  bottom( float  y)
	{
		float h=height*getScaleY();
		translateY(y-h);
	}
	
	public void  left( float  x)
	{
		setX(x);
	}
	
	public void  right( float  x)
	{
		float w=width*getScaleX();
		translateX(x-w);
	}
	
	
	public void  centerX( float  x)
	{
		float w=width*getScaleX();
		translateX(x-(w/2));
	}
	
	public void  centerY( float  y)
	{
		float h=height*getScaleY();
		translateY(y-(h/2));
	}

	public void  setX( float  x)
	{
		translateX(x);
	}
	
	public void  setY( float  y)
	{
		translateY(y);
	}
	
	
	public void  setHeight(float  h)
	{
		// For example, a base height of 4 set to 2 gives scaleX 0.5 and scaleY -0.5, which keeps
		// the aspect ratio and negates Y.
		float scaleX=h/height;
		float scaleY=-scaleX;
		scale(scaleX,scaleY);
	}
	
	public void  setWidth(float  w)
	{
		float scaleX=w/width;
		float scaleY=-scaleX;
		scale(scaleX,scaleY);
	}
}
