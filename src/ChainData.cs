/*
 * Describes one step of a chain animation: the target LWF movie and label, whether to stop there,
 * and optional start and end callbacks with their argument arrays.
 */
using UnityEngine;

/** チェーンアニメのデータ */
public struct ChainData{
	/** 対象のMovie */
	public LWF.Movie m_Target;

	/** 	発行にするラベル */
	public string m_Label;

	/** gotoAndStopの場合はtrue */
	public bool m_GotoAndStop;
	
	
	/** 始まるときのコールバックメソッド */
	public ChainStartCallback m_StartCallback;
	
	/** 始まるときのコールバックメソッドに渡す引数 */
	public object[] m_StartCallbackArgs;
	
	
	/** チェーン終了時に呼ばれるコールバック */
	public ChainEndCallback m_EndCallback;
	
	/** チェーン終了時に呼ばれるコールバックメソッドに渡す引数 */
	public object[] m_EndCallbackArgs;
	
	public ChainData(LWF.Movie mc, string label)
	{
		m_Target = mc;
		m_Label = label;
		
		// Only target and label come from the arguments; everything else starts off or null.
		m_GotoAndStop = false;
		m_StartCallback = null;
		m_StartCallbackArgs = null;
		m_EndCallback = null;
		m_EndCallbackArgs = null;
	}
	
}
