using UnityEngine;

//On the scene's chainsaw (LevelController.chainsaw), active while the player is in the woods.
public class Chainsaw : MonoBehaviour {
	LevelController LC;
	Transform tree;
	int woods_num;
	int tree_index;

	void Awake(){
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
	}

	void Update(){
		//Nearest standing tree within reach of the player.
		tree = null;
		// Reach is 3 units, measured on x and z only. The second woods must beat the first woods'
		// best distance.
		float nearest = 3f;
		FindTree(LC.WoodsOneLogTreesRoot, 1, ref nearest);
		FindTree(LC.WoodsTwoLogTreesRoot, 2, ref nearest);
		LC.near_tree = tree != null;

		if(LC.use_chainsaw){
			LC.use_chainsaw = false;
			if(tree != null){
				FellTree();
			}
		}
	}

	void FindTree(Transform root, int woods, ref float nearest){
		Vector3 p = LC.Player.transform.position;
		for(int i = 0; i < root.childCount; i++){
			Transform t = root.GetChild(i);
			float d = Vector2.Distance(new Vector2(t.position.x, t.position.z), new Vector2(p.x, p.z));
			// Felled, inactive trees are skipped.
			if(t.gameObject.activeSelf && d < nearest){
				nearest = d;
				tree = t;
				woods_num = woods;
				tree_index = i;
			}
		}
	}

	//The tree falls away from the player as a log; the master replaces it with a saved log (MPSpawnLog).
	void FellTree(){
		Vector3 away = tree.position - LC.Player.transform.position;
		away = new Vector3(away.x, 0, away.z).normalized;
		// The upper bound is exclusive, so the result is 0, 1 or 2.
		int log_type = Random.Range(0, 3);
		GameObject prefab = log_type == 0 ? LC.SmallLogPrefab : (log_type == 1 ? LC.MediumLogPrefab : LC.LargeLogPrefab);
		GameObject log = Instantiate(prefab, tree.position + away * 2f + Vector3.up * 0.5f, Quaternion.LookRotation(away));
		tree.gameObject.SetActive(false);
		LC.near_tree = false;
		// The tree's child index in its woods' root identifies it, so the children's order must
		// not change.
		LC.MC.StartCoroutine(LC.MC.MPSpawnLog(log, log_type, woods_num, tree_index));
	}

	void OnDisable(){
		LC.near_tree = false;
		// Clearing this means a pending use does not fell a tree once the saw is enabled again.
		LC.use_chainsaw = false;
	}
}
