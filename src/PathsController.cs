using UnityEngine;

public class PathsController : MonoBehaviour
{
	// Paths transform
	public Transform[]	m_Paths;
	public Transform	m_EndPath;

	public void Start()
	{
		// The end point is moved to the coin icon's world position, which is written into
		// position.
		if (m_EndPath != null && MonoSingleton<TopBarMainRoot>.Instance != null)
            m_EndPath.position = MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position;
	}

	public Transform GetPathByIndex(int index)
	{
		// A negative index is not caught here and throws.
		if (index >= m_Paths.Length)
			return null;

		return m_Paths[index];
	}

	// 정리를 위해 path를 밑에 넣어둘 경우 사용
	public void GetUnderPaths()
	{
		// The result includes this object's own transform first, so it is skipped and the array is
		// one shorter.
		Transform[] t = this.gameObject.GetComponentsInChildren<Transform>();
		m_Paths = new Transform[t.Length - 1];
		for (int i = 1; i < t.Length; i++)
			m_Paths[i - 1] = t[i];
	}
}
