/*
 * Merges a character's skinned parts into one SkinnedMeshRenderer on this object at Start. A head
 * prefab from Resources is parented here, then child renderers are found by name. The "base"
 * renderer supplies the skeleton. Four named parts are combined into one mesh, with their bone
 * weights remapped to that skeleton and their UVs packed into halves of one texture. The source
 * objects are then destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Summoner;

public class CharacterAssembler : MonoBehaviour {
	public string headResource = "Heads/BaseHead";

	void Start()
	{
		ConstructCharacter();
	}

	void ConstructCharacter()
	{
		// The starting position is saved and the object sits at the origin while the mesh is
		// built. It is put back as the last step.
		Vector3 pos = this.transform.position;
		this.transform.position = Vector3.zero;
		GameObject newHead = Resources.Load(headResource) as GameObject;
		newHead = Instantiate(newHead);
		// Parenting the instantiated head here puts its renderers into the GetComponentsInChildren
		// search below.
		newHead.transform.parent = transform;
		SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();

		SkinnedMeshRenderer baseMeshRenderer = FindByName(smrs,"base");
		
		if(baseMeshRenderer!=null)
		{
			Debug.Log("Base mesh successfully loaded with " + baseMeshRenderer.bones.Length + " bones.");
		}
		else
		{
			Debug.LogError("Base mesh is invalid.");
		}

		List<SkinnedMeshRenderer> combinedMeshes = new List<SkinnedMeshRenderer>();
		
		//Constructing the bones and cache them into new combined array
		List<Transform> boneArray = new List<Transform>();
		// Maps each base bone name to its index. InsertSMRToCombine uses it to translate every
		// part's bone indices, and Hashtable.Add throws if two base bones share a name.
		Hashtable boneHash = new Hashtable ();
		List<BoneWeight> boneWeights = new List<BoneWeight> ();
		int count = 0;
		foreach (Transform bone in baseMeshRenderer.bones) {
			boneArray.Add (bone);
			boneHash.Add (bone.name, count);
			count++;
		}

		List<Matrix4x4> bindPoses = new List<Matrix4x4>();
		for(int i = 0; i < boneArray.Count; i++)
		{
			// Each pose maps this object's local space into bone i's local space, matching
			// boneArray[i].
			bindPoses.Add(boneArray[i].worldToLocalMatrix*transform.localToWorldMatrix);
		}
		
		// The base renderer only lends its bones: it is destroyed later but never combined.
		combinedMeshes.Add(baseMeshRenderer);
		
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		
		Vector2[] uv;
		List<Vector2> uvList = new List<Vector2> ();
		SkinnedMeshRenderer meshBody = FindByName(smrs,"body");
		uv = meshBody.sharedMesh.uv;
		// Body and head UVs move into the left half: u 1.0 becomes 0.5 and u 0.2 becomes 0.1,
		// while v stays.
		for(int i = 0; i<uv.Length; i++)
		{
			uv[i] = new Vector2(uv[i].x*0.5f,uv[i].y);
		}
		// UVs and bone weights are appended in the same part order as the combine instances (body,
		// head, uniform, shirt), matching the vertex order CombineMeshes produces.
		uvList.AddRange(uv);
		InsertSMRToCombine (meshBody, boneHash, boneWeights, combineInstances);
		combinedMeshes.Add(meshBody);
		
		SkinnedMeshRenderer meshHead = FindByName(smrs,"cabeca");
		uv = meshHead.sharedMesh.uv;
		for(int i = 0; i<uv.Length; i++)
		{
			uv[i] = new Vector2(uv[i].x*0.5f,uv[i].y);
		}
		uvList.AddRange(uv);
		InsertSMRToCombine (meshHead, boneHash, boneWeights, combineInstances);
		combinedMeshes.Add(meshHead);
		
		SkinnedMeshRenderer meshDress = FindByName(smrs,"uniform");
		uv = meshDress.sharedMesh.uv;
		for(int i = 0; i<uv.Length; i++)
		{
			// Uniform and shirt UVs move into the right half: u 0 becomes 0.5 and u 1 stays 1.0.
			uv[i] = new Vector2(0.5f+uv[i].x*0.5f,uv[i].y);
		}
		uvList.AddRange(uv);
		InsertSMRToCombine (meshDress, boneHash, boneWeights, combineInstances);
		combinedMeshes.Add(meshDress);
		
		SkinnedMeshRenderer meshShirt = FindByName(smrs,"shirt");
		uv = meshShirt.sharedMesh.uv;
		for(int i = 0; i<uv.Length; i++)
		{
			uv[i] = new Vector2(0.5f+uv[i].x*0.5f,uv[i].y);
		}
		uvList.AddRange(uv);
		InsertSMRToCombine (meshShirt, boneHash, boneWeights, combineInstances);
		combinedMeshes.Add(meshShirt);

		SkinnedMeshRenderer smr = this.gameObject.AddComponent<SkinnedMeshRenderer>(); 
		
		smr.sharedMesh = new Mesh();
		smr.sharedMesh.CombineMeshes(combineInstances.ToArray());
		smr.sharedMesh.uv = uvList.ToArray();
		smr.bones = boneArray.ToArray();
		// The first base bone is the root, so the base skeleton needs at least one bone.
		smr.rootBone = boneArray[0]; 
		smr.sharedMesh.boneWeights = boneWeights.ToArray();
		smr.sharedMesh.bindposes = bindPoses.ToArray();
		
		Destroy(meshHead.transform.parent.gameObject);
		
		foreach(SkinnedMeshRenderer item in combinedMeshes)
		{
			Destroy(item.gameObject);
		}
		
		smr.sharedMesh.RecalculateBounds();
		
		transform.position = pos;
	}
	/// <summary>
	/// Inserts the SMR to combine.
	/// </summary>
	/// <param name="smr">Smr.</param>
	/// <param name="boneHash">Bone hash.</param>
	/// <param name="boneWeights">Bone weights.</param>
	/// <param name="combineInstances">Combine instances.</param>
	void InsertSMRToCombine(SkinnedMeshRenderer smr, Hashtable boneHash, List<BoneWeight> boneWeights, List<CombineInstance> combineInstances)
	{
		foreach (BoneWeight bw in smr.sharedMesh.boneWeights) {
			BoneWeight weight = bw;
			// Indices are translated by bone name. If this part's bones[2] has the name of base
			// bone 5, index 2 becomes 5. A name absent from the base map makes the cast throw.
			weight.boneIndex0 = (int)(boneHash[smr.bones[bw.boneIndex0].name]);
			weight.boneIndex1 = (int)(boneHash[smr.bones[bw.boneIndex1].name]);
			weight.boneIndex2 = (int)(boneHash[smr.bones[bw.boneIndex2].name]);
			weight.boneIndex3 = (int)(boneHash[smr.bones[bw.boneIndex3].name]);
			boneWeights.Add (weight);
		}
		
		CombineInstance tempCombine;
		tempCombine = new CombineInstance ();
		tempCombine.mesh = smr.sharedMesh;
		// Into this object's space, the space the bind poses start from.
		tempCombine.transform = transform.worldToLocalMatrix * smr.transform.localToWorldMatrix;
		combineInstances.Add (tempCombine);
	}

	/// <summary>
	/// Finds the by name.
	/// </summary>
	/// <returns>The by name.</returns>
	/// <param name="source">Source.</param>
	/// <param name="name">Name.</param>
	SkinnedMeshRenderer FindByName(SkinnedMeshRenderer[] source, string name)
	{
		SkinnedMeshRenderer temp = null;
		foreach (SkinnedMeshRenderer item in source) {
			// This is a substring match and the first hit wins, so "base" also matches any longer
			// name containing it.
			if(item.name.Contains(name))
			{
				temp = item;
				break;
			}
		}
		if(temp == null)
		{
			Debug.LogError("SkinnedMeshRenderer " + name + " not found.");
		}
		return temp;
	}
}
