/*
 * Feeds a radar chart nine sample values, the number 100 and two light-blue colours that differ
 * only in alpha.
 */
using UnityEngine;
using System.Collections.Generic;


public class RaderChartTest : MonoBehaviour
{
	public RaiderChart raderChart;
	
	// Use this for initialization
	void Start ()
	{
		List<float> list = new List<float>
		{ 
			50, 100, 150
			,50, 100, 150
			,50, 100, 150
		};
		
		raderChart.SetRaiderChart(list, 100f, new Color(0.06f, 0.82f, 1.0f, 0.7f), new Color(0.06f, 0.82f, 1.0f, 1f));
	}
}
