/*
 * Small independent MonoBehaviours that animate transforms and materials each frame: spinning
 * around Y, circling in XZ, pulsing a shader float and scrolling an object along -Z with
 * wraparound. A further one broadcasts OnSpawned at start. They share no state.
 */
using UnityEngine;

#region UI 2D Demos

public class F3DTurnTable : MonoBehaviour
{
	public float speed;

	void Start()
	{
	
	}

	void Update()
	{
		transform.rotation = transform.rotation * Quaternion.Euler(0f, speed * Time.deltaTime, 0f);
	}
}

public class F3DTrailExample : MonoBehaviour
{
	public float Mult;
	public float TimeMult;
	private Vector3 defaultPos;

	void Start()
	{
		defaultPos = transform.position;
	}

	void Update()
	{
		// Circle of radius Mult around the start position, with angular speed TimeMult radians per
		// second.
		transform.position = defaultPos + new Vector3(Mathf.Sin(Time.time * TimeMult) * Mult, 0f, Mathf.Cos(Time.time * TimeMult) * Mult);
    }
}

public class F3DBurnoutExample : MonoBehaviour
{
    MeshRenderer[] turretParts;

    int BurnoutID;

    void Start()
	{
        BurnoutID = Shader.PropertyToID("_BurnOut");
        turretParts = GetComponentsInChildren<MeshRenderer>();
    }

	void Update()
	{
        for (int i = 0; i < turretParts.Length; i++)
        {
            // Sin/2 lies in -0.5..0.5 and Lerp clamps t to 0..1, so _BurnOut rises from 0 to 1 and
            // back for half of each cycle and stays 0 for the other half.
            turretParts[i].material.SetFloat(BurnoutID, Mathf.Lerp(0, 2, Mathf.Sin(Time.time) / 2));
        }
    }
}

public class F3DNebula : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		transform.position -= Vector3.forward * Time.deltaTime * 1000;
		// Wraps from -2150 to +2150 with a new random rotation; the integer Range gives a uniform
		// scale of 200..799.
		if (transform.position.z < -2150 )
		{
			var v = transform.position;
			v.z = 2150;
			transform.position = v;
			transform.rotation = Random.rotation;
			transform.localScale = Vector3.one * Random.Range(200, 800);
		}
	}
}

public class F3DDummyEvent : MonoBehaviour
{
	void Start()
	{
		BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
	}
}
#endregion
