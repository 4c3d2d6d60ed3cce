/*
 * Lays out a regular 3D grid of cell centers inside a box attached to this object, draws it as
 * editor gizmos, and can fill it with prefab copies. While the object is selected, the cached
 * world positions are rebuilt whenever the counts, size, anchor, position or rotation change. The
 * instantiate toggle is read there as well, and it spawns clones under a parent placed at the
 * anchor.
 */
using UnityEngine;

public class DEH_ObjMatrix : MonoBehaviour {

	public Vector3 boxSize=new Vector3(5,5,5);
	/// <summary>
	/// Cell counts per axis. Each selected draw truncates them to whole numbers and clamps them to
	/// 1–500 on x and z and 1–100 on y.
	/// </summary>
	public Vector3 objAmount=new Vector3(5,5,5);
	/// <summary>
	/// Per axis, -1 puts the anchor on the box's low face, 0 at its center and 1 on its high face.
	/// </summary>
	public Vector3 anchor;
	public bool showGizmos=true;
	[Range (0.02f,0.5f)]
	public float gizmosSize=0.5f;
	Vector3[] positions;

	//Instantiate
	public bool instantiate;
	public GameObject prefab;
	public string parentName="ObjMatrix";
	Vector3 trueAnchor;

	Vector3 boxSizeOld;
	Vector3 objAmountOld;
	Vector3 anchorOld;
	Vector3 helperPosOld;
	Quaternion helperRotOld;


	void OnDrawGizmosSelected()
	{
		//Limit values
		objAmount=new Vector3(Mathf.Clamp((int)objAmount.x,1,500),Mathf.Clamp((int)objAmount.y,1,100),Mathf.Clamp((int)objAmount.z,1,500));

		gameObject.name="DEH_ObjMatrix";
		if(Application.isEditor)
		{
			// The grid is rebuilt only when the counts, size, anchor or transform change, so redraws
			// stay cheap.
			if(objAmountOld!=objAmount || boxSizeOld!=boxSize || anchorOld!=anchor || helperPosOld!=transform.position || helperRotOld!=transform.rotation)
			{
				positions=new Vector3[(int)(objAmount.x*objAmount.y*objAmount.z)];
				int auxCount=0;
	
				//Room Dimensions
				float boxSizeX=boxSize.x/objAmount.x;
				float boxSizeY=boxSize.y/objAmount.y;
				float boxSizeZ=boxSize.z/objAmount.z;
	
				for (int i = 0; i < objAmount.y; i++) {
					for (int j=0; j<objAmount.x; j++) {
						for (int k=0; k<objAmount.z; k++) {
							positions[auxCount]=transform.TransformPoint(new Vector3((boxSizeX/2)+j*boxSizeX, (boxSizeY/2)+i*boxSizeY, (boxSizeZ/2)+k*boxSizeZ));
							auxCount++;
						}
	
					}
	
				}
				trueAnchor=transform.TransformPoint((boxSize*0.5f) + Vector3.Scale(anchor,boxSize*0.5f));
				objAmountOld=objAmount;
				boxSizeOld=boxSize;
				anchorOld=anchor;
				helperPosOld=transform.position;
				helperRotOld=transform.rotation;
			}
			if (instantiate)
			{
				// Cleared before spawning, so the toggle acts as a one-shot button.
				instantiate=false;
				InstantiateObjMatrix();
			}
		}
	}
	void OnDrawGizmos()
	{

		if (showGizmos) {

			Gizmos.color=Color.black;
			DrawCross(trueAnchor,0.5f);
			Gizmos.color=Color.cyan;

			//Draw positions
			if (positions != null)
				for (int i = 0; i < positions.Length; i++) {
					Gizmos.DrawSphere(positions[i], gizmosSize);
				}
			// The spheres are already in world space, so the local matrix is set only afterwards,
			// for the outline spanning the local origin to boxSize.
			Gizmos.matrix=transform.localToWorldMatrix;//set global to local matrix
			Gizmos.color=Color.white;
			Gizmos.DrawWireCube(boxSize*0.5f,boxSize);

		}

	}
	static void DrawCross(Vector3 center,float size)//draws a cross
	{
		Gizmos.DrawLine(center-Vector3.up*size,center+Vector3.up*size);
		Gizmos.DrawLine(center-Vector3.right*size,center+Vector3.right*size);
		Gizmos.DrawLine(center-Vector3.forward*size,center+Vector3.forward*size);
	}

	public void InstantiateObjMatrix()
	{

		// positions stays null until the object has been drawn while selected, and until then
		// nothing spawns.
		if(prefab!=null && positions!=null)
		{
			GameObject matrixParent=new GameObject(parentName);
			matrixParent.transform.position=trueAnchor;
			matrixParent.transform.rotation=transform.rotation;

			GameObject clone;
			for (int i = 0; i < positions.Length; i++) {
				clone=Instantiate(prefab,positions[i],transform.rotation* prefab.transform.rotation) as GameObject;
				clone.name=prefab.name+"_"+i;
				clone.transform.parent=matrixParent.transform;
			}
		}

	}
}
