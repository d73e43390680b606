/*
 * Builds flat rectangular Unity meshes and wraps them in scene objects. createBoxMesh takes an
 * outer box and an optional rectangular hole. checkHoleInBox reports which box edges the hole
 * reaches as a count plus EdgeFlag bits, and that pair picks a fixed vertex and triangle layout
 * for the area left over. makeUV then interpolates UVs for the new vertices. createRoundRectMesh
 * splits a box into three stacked bands, and createPlaneObject and createPlaneMesh2 build a
 * centred box with a 0 to 1 UV set and attach it through MeshFilter and MeshRenderer.
 */
using UnityEngine;

public class CreateMesh
{
		/**
		 * 矩形のメッシュを作る
		 */
		public static Mesh createBoxMesh (Mesh mesh, Vector3[] box, Vector3[] hole, Vector2[] uv = null)
		{
				// The passed mesh is reused when one is given; its arrays are replaced and the
				// same object is returned.
				if (mesh == null) {
						mesh = new Mesh ();
				}

				Vector2[] uvs = null;
				int[] idx = null;
				Vector3[] v;

				// Corners follow the order createPlaneMesh uses: 0 at max x and max y, 1 at max x
				// and min y, 2 at min x and max y, 3 at min x and min y, and the hole uses the
				// same order. With no hole the box is two triangles and uv passes through
				// unchanged.
				if (hole == null) {//holeがない場合は指定されたBOXのメッシュ
						v = box;
						uvs = uv;
						idx = new int[] {0, 1, 2, 2, 1, 3};
				} else {
						int count = 0;
						EdgeFlag flag;
						// num counts the box edges the hole reaches (0 to 4) and flag names them;
						// each case below reads both.
						int holeOnEdge = checkHoleInBox (box, hole, out flag);

						switch (holeOnEdge) {
						// One edge reached: the hole's two corners on that edge move onto the box
						// edge, making a notch, and six triangles fill the U shape that is left.
						// For right, v4 and v5 keep the hole's y but take the box's right x.
						case 1:
								count = 8;
								v = new Vector3[count];
								v [0] = box [0];
								v [1] = box [1];
								v [2] = box [2];
								v [3] = box [3];

								if ((flag & EdgeFlag.right) != 0) {
										idx = new int[]{0, 4, 6, 6, 2, 0, 2, 6, 7, 7, 3, 2, 3, 7, 1, 1, 7, 5};
										v [4] = new Vector3 (box [0].x, hole [0].y, 0);
										v [5] = new Vector3 (box [0].x, hole [1].y, 0);
										v [6] = hole [2];
										v [7] = hole [3];
								} else if ((flag & EdgeFlag.under) != 0) {
										idx = new int[]{0, 1, 4, 4, 1, 5, 4, 2, 0, 4, 6, 2, 2, 6, 3, 3, 6, 7};
										v [4] = hole [0];
										v [5] = new Vector3 (hole [1].x, box [1].y, 0);
										v [6] = hole [2];
										v [7] = new Vector3 (hole [3].x, box [3].y, 0);
								} else if ((flag & EdgeFlag.top) != 0) {
										idx = new int[]{0, 1, 4, 4, 1, 5, 5, 1, 3, 3, 7, 5, 7, 3, 2, 2, 6, 7};
										v [4] = new Vector3 (hole [0].x, box [0].y, 0);
										v [5] = hole [1];
										v [6] = new Vector3 (hole [2].x, box [2].y, 0);
										v [7] = hole [3];
								} else if ((flag & EdgeFlag.left) != 0) {
										idx = new int[]{0, 1, 4, 4, 2, 0, 2, 4, 6, 4, 1, 5, 5, 1, 3, 3, 7, 5};
										v [4] = hole [0];
										v [5] = hole [1];
										v [6] = new Vector3 (box [2].x, hole [2].y, 0);
										v [7] = new Vector3 (box [3].x, hole [3].y, 0);
								}

								break;
						case 2:
								// Opposite edges reached: the box falls into two separate strips
								// of two triangles each, and v4 to v7 are box corners slid along
								// the cut edges to the hole's y or x.
								if (flag == (EdgeFlag.right | EdgeFlag.left) || flag == (EdgeFlag.under | EdgeFlag.top)) {//左右、または上下の辺に穴が掛かっているパターン
										count = 8;
										v = new Vector3[count];
										v [0] = box [0];
										v [1] = box [1];
										v [2] = box [2];
										v [3] = box [3];

										if ((flag & EdgeFlag.left) != 0) {
												idx = new int[]{0, 4, 2, 2, 4, 6, 7, 5, 3, 3, 5, 1};
												v [4] = new Vector3 (box [0].x, hole [0].y, 0);
												v [5] = new Vector3 (box [1].x, hole [1].y, 0);
												v [6] = new Vector3 (box [2].x, hole [2].y, 0);
												v [7] = new Vector3 (box [3].x, hole [3].y, 0);
										} else {
												idx = new int[]{0, 1, 4, 4, 1, 5, 7, 3, 6, 6, 3, 2};
												v [4] = new Vector3 (hole [0].x, box [0].y, 0);
												v [5] = new Vector3 (hole [1].x, box [1].y, 0);
												v [6] = new Vector3 (hole [2].x, box [2].y, 0);
												v [7] = new Vector3 (hole [3].x, box [3].y, 0);
										}
								} else {//隣り合う二辺に穴が掛かっているパターン
										// Adjacent edges reached: the hole takes a box corner,
										// leaving an L of four triangles. v0 to v2 are the three
										// kept corners, in an order the UV code below mirrors, so
										// both must change together.
										count = 6;
										v = new Vector3[count];

										if (flag == (EdgeFlag.top | EdgeFlag.left)) {
												idx = new int[]{0, 4, 3, 1, 4, 0, 1, 2, 4, 2, 5, 4};
												v [0] = box [0];
												v [1] = box [1];
												v [2] = box [3];
												v [3] = new Vector3 (hole [0].x, box [0].y, 0);
												v [4] = hole [1];
												v [5] = new Vector3 (box [3].x, hole [3].y, 0);
										} else if (flag == (EdgeFlag.right | EdgeFlag.top)) {
												idx = new int[]{3, 0, 4, 4, 0, 2, 1, 4, 2, 4, 1, 5};
												v [0] = box [1];
												v [1] = box [2];
												v [2] = box [3];
												v [3] = new Vector3 (box [0].x, hole [1].y, 0);
												v [4] = hole [3];
												v [5] = new Vector3 (hole [2].x, box [2].y, 0);
										} else if (flag == (EdgeFlag.under | EdgeFlag.left)) {
												idx = new int[]{0, 1, 3, 3, 1, 4, 3, 2, 0, 2, 3, 5};
												v [0] = box [0];
												v [1] = box [1];
												v [2] = box [2];
												v [3] = hole [0];
												v [4] = new Vector3 (hole [1].x, box [1].y, 0);
												v [5] = new Vector3 (box [3].x, hole [2].y, 0);
										} else if (flag == (EdgeFlag.right | EdgeFlag.under)) {
												idx = new int[]{0, 3, 4, 4, 1, 0, 1, 4, 2, 2, 4, 5};
												v [0] = box [0];
												v [1] = box [2];
												v [2] = box [3];
												v [3] = new Vector3 (box [1].x, hole [0].y, 0);
												v [4] = hole [2];
												v [5] = new Vector3 (hole [3].x, box [3].y, 0);
										}
								}

								break;
						case 3:
								// Three edges reached: only a strip along the free edge remains,
								// drawn as one quad whose two inner corners sit on the box edges
								// at the hole's x or y.
								count = 4;
								v = new Vector3[count];
								idx = new int[]{ 0, 1, 2, 2, 1, 3 };

								if (flag == (EdgeFlag.right | EdgeFlag.under | EdgeFlag.top)) {
										v [0] = new Vector3 (hole [2].x, box [0].y, 0);
										v [1] = new Vector3 (hole [3].x, box [1].y, 0);
										v [2] = box [2];
										v [3] = box [3];
								} else if (flag == (EdgeFlag.under | EdgeFlag.top | EdgeFlag.left)) {
										v [0] = box [0];
										v [1] = box [1];
										v [2] = new Vector3 (hole [0].x, box [0].y, 0);
										v [3] = new Vector3 (hole [1].x, box [3].y, 0);                               
								} else if (flag == (EdgeFlag.right | EdgeFlag.top | EdgeFlag.left)) {
										v [0] = new Vector3 (box [0].x, hole [1].y, 0);
										v [1] = box [1];
										v [2] = new Vector3 (box [2].x, hole [3].y, 0);
										v [3] = box [3];
								} else if (flag == (EdgeFlag.right | EdgeFlag.under | EdgeFlag.left)) {
										v [0] = box [0];
										v [1] = new Vector3 (box [1].x, hole [0].y, 0);
										v [2] = box [2];
										v [3] = new Vector3 (box [3].x, hole [2].y, 0);
								}							

								break;
						case 4:
								// All four edges reached: nothing remains, count stays 0, and the
								// UV step is skipped.
								v = null;
								idx = null;
								break;
						default:
								// No edge reached: the hole lies inside, and the box and hole
								// corners form a frame of eight triangles around it.
								count = 8;
								v = new Vector3[count];
								idx = new int[]{0, 1, 4, 4, 2, 0, 2, 4, 6, 6, 3, 2, 3, 6, 7, 3, 7, 1, 7, 5, 1, 1, 5, 4};
								v [0] = box [0];
								v [1] = box [1];
								v [2] = box [2];
								v [3] = box [3];
								v [4] = hole [0];
								v [5] = hole [1];
								v [6] = hole [2];
								v [7] = hole [3];
								break;
						}

						if (uv != null && count != 0) { //UV作成
								uvs = new Vector2[count];

								// bw and bh are the box width and height, and uvw and uvh are the
								// signed UV span from uv[0] to uv[3]. makeUV scales each vertex's
								// offset from box[3] by these, so the box needs nonzero width and
								// height.
								float bw = box [0].x - box [2].x;
								float bh = box [0].y - box [1].y;
								float uvw = uv [3].x - uv [0].x;
								float uvh = uv [3].y - uv [0].y;

								if (count == 8) {
										uvs [0] = uv [0];
										uvs [1] = uv [1];
										uvs [2] = uv [2];
										uvs [3] = uv [3];
										uvs [4] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [4]);
										uvs [5] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [5]);
										uvs [6] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [6]);
										uvs [7] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [7]);
								} else if (count == 6) {
										// These three UVs match the corners chosen for v0 to v2:
										// top|left kept box[0], box[1] and box[3], so it takes
										// uv[0], uv[1] and uv[3].
										if (flag == (EdgeFlag.top | EdgeFlag.left)) {
												uvs [0] = uv [0];
												uvs [1] = uv [1];
												uvs [2] = uv [3];
										} else if (flag == (EdgeFlag.right | EdgeFlag.top)) {
												uvs [0] = uv [1];
												uvs [1] = uv [2];
												uvs [2] = uv [3];
										} else if (flag == (EdgeFlag.under | EdgeFlag.left)) {
												uvs [0] = uv [0];
												uvs [1] = uv [1];
												uvs [2] = uv [2];
										} else if (flag == (EdgeFlag.right | EdgeFlag.under)) {
												uvs [0] = uv [0];
												uvs [1] = uv [2];
												uvs [2] = uv [3];
										}

										uvs [3] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [3]);
										uvs [4] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [4]);
										uvs [5] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [5]);
								} else if (count == 4) {
										if (flag == (EdgeFlag.right | EdgeFlag.under | EdgeFlag.top)) {
												uvs [0] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [0]);
												uvs [1] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [1]);
												uvs [2] = uv [2];
												uvs [3] = uv [3];
										} else if (flag == (EdgeFlag.under | EdgeFlag.top | EdgeFlag.left)) {
												uvs [0] = uv [0];
												uvs [1] = uv [1];
												uvs [2] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [2]);
												uvs [3] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [3]);
										} else if (flag == (EdgeFlag.right | EdgeFlag.top | EdgeFlag.left)) {
												uvs [0] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [0]);
												uvs [1] = uv [1];
												uvs [2] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [2]);
												uvs [3] = uv [3];
										} else if (flag == (EdgeFlag.right | EdgeFlag.under | EdgeFlag.left)) {
												uvs [0] = uv [0];
												uvs [1] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [1]);
												uvs [2] = uv [2];
												uvs [3] = uv [3] + makeUV (bw, bh, uvw, uvh, box [3], v [3]);
										}
								}
						}
				}

				// Vertices are set before triangles so the indices refer to the new array, and
				// normals are recalculated after the triangles because they derive from them.
				mesh.vertices = v;
				mesh.uv = uvs;
				mesh.triangles = idx;
				mesh.RecalculateNormals ();
				mesh.RecalculateBounds ();
				mesh.Optimize ();

				return mesh;
		}

		public static Mesh createRoundRectMesh (Mesh mesh, Vector3[] box, Vector2[] uv)
		{
				if (mesh == null) {
						mesh = new Mesh ();
				}

				Vector3[] v = new Vector3[8];
				
				// uvw here is the box width, and half of it, vd, is stepped in along y from the
				// top and bottom corners. A box 2 wide with y from 3 to -3 gives right-side
				// vertices at y 3, 2, -2 and -3, so the end bands are 1 tall; a box less tall than
				// wide makes v1 fall below v2.
				float uvw = box [0].x - box [2].x;
				Vector3 vd = new Vector3 (0, uvw / 2, 0);

				v [0] = box [0];
				v [1] = box [0] - vd;
				v [2] = box [1] + vd;
				v [3] = box [1];
				v [4] = box [2];
				v [5] = box [2] - vd;
				v [6] = box [3] + vd;
				v [7] = box [3];
				
				// Vertices 0 to 3 run down the right side and 4 to 7 down the left, and each
				// triangle pair fills one band.
				int[] idx = new int[]{ 0, 1, 4, 4, 1, 5, 1, 2, 5, 5, 2, 6, 2, 3, 6, 6, 3, 7 };
				
				mesh.vertices = v;
				// uv is used as given, so it needs eight entries in this vertex order.
				mesh.uv = uv;
				mesh.triangles = idx;
				mesh.RecalculateNormals ();
				mesh.RecalculateBounds ();
				mesh.Optimize ();
				
				return mesh;
		}

		private static Vector2 makeUV (float w, float h, float uvw, float uvh, Vector3 p0, Vector3 p1)
		{
				// Gives p1's offset from p0 as a fraction of the box size, times the UV span. With
				// p0 = (-1,-1), w = h = 2 and uvw = uvh = -1 (uv[0] = (1,1), uv[3] = (0,0)), p1 =
				// (0, 0.5) gives (-1 * -0.5, -1 * -0.75) = (0.5, 0.75), which createBoxMesh adds
				// to uv[3].
				Vector2 uv = new Vector2 (uvw * ((p0.x - p1.x) / w), uvh * ((p0.y - p1.y) / h));
				return uv;
		}

		/**
		 * holeinboxが四角形のエッジに掛かっているかを調べる
		 */
		private static int checkHoleInBox (Vector3[] box, Vector3[] hole, out EdgeFlag flag)
		{//四角形のエッジに掛かっているか調べる
				// Each test compares a box edge with the hole corner on that side, and equality
				// counts, so a hole that only touches an edge reaches it.
				int num = 0;
				flag = EdgeFlag.clear;
				
				if (box [0].x <= hole [0].x) {
						num++;
						flag |= EdgeFlag.right;  
				}
				if (box [1].y >= hole [1].y) {
						num++;
						flag |= EdgeFlag.under;  
				}
				if (box [2].y <= hole [2].y) {
						num++;
						flag |= EdgeFlag.top;  
				}
				if (box [3].x >= hole [3].x) {
						num++;
						flag |= EdgeFlag.left;  
				}
				
				return num;
		}

		public static GameObject createPlaneObject (float w, float h,
		                                                  Vector3 pos, Material mat, 
							Texture tex, 
		                                                  string name, 
		                                                  bool isCreateAsset = false)
		{
				GameObject go = new GameObject (name);
				go.transform.position = pos;
				// createPlaneMesh always adds new MeshRenderer and MeshFilter components to the
				// fresh object.
				createPlaneMesh (go, w, h, mat, tex, name, isCreateAsset);
				

				return go;
		}

		private static void createPlaneMesh (GameObject go, float w, float h,
		                                    Material material,
						     Texture texture,
		                                    string name,
		                                    bool isCreateAsset)
		{
				// Half sizes centre the plane on the object's origin; the corners and UVs follow
				// createBoxMesh's corner order, with UV (1,1) at the max-x, max-y corner.
				float hw = w / 2;
				float hh = h / 2;
				Vector2[] uvs = new Vector2[]{new Vector2 (1, 1), new Vector2 (1, 0), new Vector2 (0, 1), new Vector2 (0, 0)};

				Mesh mesh = createBoxMesh (null,
		                          new Vector3[]{new Vector3 (hw, hh, 0), new Vector3 (hw, -hh, 0), new Vector3 (-hw, hh, 0), new Vector3 (-hw, -hh, 0)},
		                          null,
		                          uvs);
		
				MeshRenderer meshRenderer = (MeshRenderer)go.AddComponent (typeof(MeshRenderer));
		
				if (material != null) {
						// The texture is written into the passed Material itself, so other
						// renderers sharing it show it too; with a null material this method sets
						// none on the renderer.
						material.mainTexture = texture;
						meshRenderer.material = material;
				}

				MeshFilter filter = (MeshFilter)go.AddComponent (typeof(MeshFilter));
				filter.sharedMesh = mesh;
				mesh.name = name;
		}
		
		public static void createPlaneMesh2 (GameObject go, float w, float h,
		                                            Material material,
							     Texture texture,
		                                            string name)
		{
				float hw = w / 2;
				float hh = h / 2;
				Vector2[] uvs = new Vector2[]{new Vector2 (1, 1), new Vector2 (1, 0), new Vector2 (0, 1), new Vector2 (0, 0)};

				Mesh mesh = createBoxMesh (null,
		                          new Vector3[]{new Vector3 (hw, hh, 0), new Vector3 (hw, -hh, 0), new Vector3 (-hw, hh, 0), new Vector3 (-hw, -hh, 0)},
		                          null,
		                          uvs);
		
				// Unlike createPlaneMesh, existing renderer and filter components are reused, so
				// this can run again on the same object; each call still builds a new Mesh and
				// swaps it in.
				MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();

				if (meshRenderer == null) {
						meshRenderer = (MeshRenderer)go.AddComponent (typeof(MeshRenderer));
				}

				if (material != null) {
						material.mainTexture = texture;
						meshRenderer.material = material;
				}

				MeshFilter filter = go.GetComponent<MeshFilter>();

				if (filter == null) {
						filter = (MeshFilter)go.AddComponent (typeof(MeshFilter));
				}

				filter.sharedMesh = mesh;
				mesh.name = name;
		}
	
		private enum EdgeFlag
		{
				/// <summary>
				/// Each flag is its own bit, so edges combine with | and whole combinations compare
				/// with ==.
				/// </summary>
				clear = 0,
				right = 1,
				under = 2,
				top = 4,
				left = 8,
		}
}
