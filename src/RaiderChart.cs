using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A radar chart of the subject values: one axis per value, clockwise from the top, each point at
/// value / max of the radius, so a value over max reaches past the outer edge. The area is filled in
/// one colour and its outline drawn as a band of lineWidth in another, on two child meshes.
/// </summary>
public class RaiderChart : MonoBehaviour
{
	public float radius = 100f;
	public float lineWidth = 2f;

	private MeshFilter fillMesh;
	private MeshFilter lineMesh;

	public void SetRaiderChart(List<float> values, float max, Color fillColor, Color lineColor)
	{
		Vector3[] points = new Vector3[values.Count];
		for (int i = 0; i < values.Count; i++) {
			double angle = 2 * Math.PI * i / values.Count;
			float length = radius * values[i] / max;
			points[i] = new Vector3(length * (float)Math.Sin(angle), length * (float)Math.Cos(angle), 0f);
		}

		if (fillMesh == null) {
			fillMesh = createPart("fill");
			lineMesh = createPart("line");
		}
		setMesh(fillMesh, createFillMesh(points), fillColor);
		// The outline sits slightly in front of the fill.
		lineMesh.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		setMesh(lineMesh, createLineMesh(points), lineColor);
	}

	private MeshFilter createPart(string name)
	{
		GameObject go = new GameObject(name);
		go.layer = gameObject.layer;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<MeshFilter>();
	}

	private void setMesh(MeshFilter filter, Mesh mesh, Color color)
	{
		Material material = new Material(Shader.Find("Custom/ColorOnly"));
		material.color = color;
		filter.gameObject.GetComponent<MeshRenderer>().material = material;
		filter.mesh = mesh;
	}

	/// <summary>
	/// A fan of triangles from the centre, vertex 0, to each pair of neighbouring points.
	/// </summary>
	private Mesh createFillMesh(Vector3[] points)
	{
		Vector3[] v = new Vector3[points.Length + 1];
		int[] idx = new int[points.Length * 3];
		v[0] = Vector3.zero;
		for (int i = 0; i < points.Length; i++) {
			v[i + 1] = points[i];
			idx[i * 3] = 0;
			idx[i * 3 + 1] = i + 1;
			idx[i * 3 + 2] = (i + 1) % points.Length + 1;
		}
		return createMesh(v, idx);
	}

	/// <summary>
	/// One quad per edge, lineWidth wide and centred on the edge.
	/// </summary>
	private Mesh createLineMesh(Vector3[] points)
	{
		Vector3[] v = new Vector3[points.Length * 4];
		int[] idx = new int[points.Length * 6];
		for (int i = 0; i < points.Length; i++) {
			Vector3 from = points[i];
			Vector3 to = points[(i + 1) % points.Length];
			float dx = to.x - from.x;
			float dy = to.y - from.y;
			float length = (float)Math.Sqrt(dx * dx + dy * dy);
			Vector3 side = length > 0f ? new Vector3(-dy / length * lineWidth / 2, dx / length * lineWidth / 2, 0f) : Vector3.zero;
			v[i * 4] = from + side;
			v[i * 4 + 1] = from - side;
			v[i * 4 + 2] = to + side;
			v[i * 4 + 3] = to - side;
			int[] quad = new int[] {0, 1, 2, 2, 1, 3};
			for (int j = 0; j < quad.Length; j++) {
				idx[i * 6 + j] = i * 4 + quad[j];
			}
		}
		return createMesh(v, idx);
	}

	private Mesh createMesh(Vector3[] v, int[] idx)
	{
		Mesh mesh = new Mesh();
		mesh.name = "raider_chart";
		mesh.vertices = v;
		mesh.triangles = idx;
		mesh.RecalculateBounds();
		return mesh;
	}
}
