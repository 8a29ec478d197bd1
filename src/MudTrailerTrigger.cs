using UnityEngine;

public class MudTrailerTrigger : MonoBehaviour
{
    private VehicleController VC;  // Reference to the other script

    public bool is_mud_trigger = false; // is this a mud trigger?

    // Start is called before the first frame update
    void Start()
    {
        VC = transform.root.gameObject.GetComponent<VehicleController>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (VC == null || other == null)
            return;
        if (!is_mud_trigger && other.gameObject.name.Equals("TrailerTriggerTrailer"))
        {
            VC.nearby_trailer = other.transform.root.gameObject;
        }
        else if (is_mud_trigger && other.gameObject.name.Equals("MudTrigger"))
        {
            VC.nearby_mud = other.gameObject;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (VC == null || other == null)
            return;
        if (!is_mud_trigger && other.gameObject.name.Equals("TrailerTriggerTrailer"))
        {
            VC.nearby_trailer = null;
        }
        else if (is_mud_trigger && other.gameObject.name.Equals("MudTrigger"))
        {
            VC.nearby_mud = null;
        }
    }
}
