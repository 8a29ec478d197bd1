using UnityEngine;

//load trigger of a pen or of the dealer's yard: while a livestock trailer stands in it, the load button shows for its area
public class LivestockLoadTrigger : MonoBehaviour
{
    private LevelController LC;
    public HogBarnController HBC;
    public BarnController BC;
    public int area; // 0-1 hog barns, 2 dairy, 3-4 feedlots, 5-7 pastures, 99 dealer

    void Start()
    {
        LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
    }

    void OnTriggerStay(Collider other)
    {
        TrailerController TC = other.transform.root.GetComponent<TrailerController>();
        if (TC == null || TC.max_animals <= 0)
        {
            return;
        }
        //the barns reset their flags at the end of the frame
        if (HBC != null)
        {
            HBC.TC = TC;
            if (area == 0)
            {
                HBC.show_load_trigger0 = true;
            }
            else
            {
                HBC.show_load_trigger1 = true;
            }
        }
        else if (BC != null)
        {
            BC.TC = TC;
            if (area == 5)
            {
                BC.show_load_trigger0 = true;
            }
            else if (area == 6)
            {
                BC.show_load_trigger1 = true;
            }
            else
            {
                BC.show_load_trigger2 = true;
            }
        }
        else
        {
            //the dairy, the feedlot and the dealer have no load flags
            LC.IC.LoadTriggerStay(TC, area);
        }
    }
}
