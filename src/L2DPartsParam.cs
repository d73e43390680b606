/*
 * Binds a named part to its model indices: initIndex looks up the part's data index and, for the
 * visible type, the "VISIBLE:"-prefixed parameter, then sets that parameter to 1.
 */
using System.Collections.Generic;

using live2d;


public class L2DPartsParam
{
 
	public const bool optimize=false;

	public const int TYPE_VISIBLE =0;

	public string id;
 
	public int type;
    
    public List<L2DPartsParam> link;
    

	public int paramIndex=-1;
	
	public int partsIndex=-1;


 
	public L2DPartsParam(string id)
	{
	    this.id=id;
	}

	public void initIndex(ALive2DModel model)
	{
		switch (type)
		{
			case TYPE_VISIBLE:
				paramIndex=model.getParamIndex("VISIBLE:"+id);
				break;
		}
		partsIndex=model.getPartsDataIndex(PartsDataID.getID(id));
		model.setParamFloat(paramIndex,1);
	}
}
