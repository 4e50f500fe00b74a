// Stand-in for iTween and its iTweenPath editor component, as the game calls them: MoveTo along a named path.
// The tween is a component on the moved object that carries it along the path (straight lines between the
// nodes, evenly by length, eased) over "time" seconds, then sends "oncomplete" to the object and removes itself.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutSine }

	Vector3[] path;
	float time;
	float elapsed;
	bool isLocal;
	EaseType easeType;
	string oncomplete;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.path = args["path"] as Vector3[];
		tween.time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.isLocal = args.ContainsKey("isLocal") && (bool)args["isLocal"];
		tween.easeType = args.ContainsKey("easeType") ? (EaseType)args["easeType"] : EaseType.easeInOutSine;
		tween.oncomplete = args["oncomplete"] as string;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
		if (easeType == EaseType.easeInOutSine)
			t = -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
		if (path != null && path.Length > 0)
		{
			Vector3 p = PointOnPath(t);
			if (isLocal) transform.localPosition = p; else transform.position = p;
		}
		if (elapsed >= time)
		{
			Destroy(this);
			if (!string.IsNullOrEmpty(oncomplete))
				gameObject.SendMessage(oncomplete, SendMessageOptions.DontRequireReceiver);
		}
	}

	Vector3 PointOnPath(float t)
	{
		float total = 0f;
		for (int i = 1; i < path.Length; i++) total += Vector3.Distance(path[i - 1], path[i]);
		float along = t * total;
		for (int i = 1; i < path.Length; i++)
		{
			float segment = Vector3.Distance(path[i - 1], path[i]);
			if (along <= segment && segment > 0f)
				return Vector3.Lerp(path[i - 1], path[i], along / segment);
			along -= segment;
		}
		return path[path.Length - 1];
	}
}

/// <summary>A named path of nodes set in the scene; iTweenPath.GetPath finds an enabled one by name.</summary>
public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static readonly List<iTweenPath> paths = new List<iTweenPath>();

	void OnEnable()
	{
		if (!paths.Contains(this)) paths.Add(this);
	}

	void OnDisable()
	{
		paths.Remove(this);
	}

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath found = paths.Find(p => string.Equals(p.pathName, requestedName, System.StringComparison.OrdinalIgnoreCase));
		if (found != null)
			return found.nodes.ToArray();
		Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
