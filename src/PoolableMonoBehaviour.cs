using UnityEngine;

/// <summary>
/// Base of the components on pooled objects: PoolManager calls BeginService each time the object is
/// taken from the pool and EndService when it is released back.
/// </summary>
public abstract class PoolableMonoBehaviour : MonoBehaviour
{
	public virtual void BeginService()
	{
	}

	public virtual void EndService()
	{
	}
}
