/*
 * Links a pooled object to its pool and hides it; Dispose hands it back to that pool at once or,
 * through Invoke, after delayTime seconds.
 */
using UnityEngine;

public class CRObjectPoolDispatcher : MonoBehaviour
{
	protected ObjectPool pPool;
    
	public virtual void Create(ObjectPool pool)
	{
		pPool = pool;
		gameObject.SetActive(false);
	}

	public virtual void Dispose(float delayTime = 0)
	{
        if(delayTime == 0)
        {
            PushObject();
        }
        else
        {
            Invoke("PushObject", delayTime);
        }        
	}

    private void PushObject()
    {
        pPool.PushObject(this);
    }
}
