/*
 * Runs the character selection and item shop screen. Start reads the saved "CharNum". If it is 0,
 * the selection panel is shown. Otherwise the matching character child is shown, its
 * SkeletonAnimation and four named Spine slots are cached, and the shop is opened. UI_Buttons
 * dispatches on a button index: 0 and 1 pick and save a character, 2 to 7 put an Items material on
 * a slot and record the choice in Duel_init, and 8 and 9 load scenes. Cases 2 to 7 use the cached
 * slots, so they need a character chosen first, either at Start or through case 0 or 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;

public class Player_setup : MonoBehaviour
{

    public GameObject PL_Select;
    public GameObject PL_Char;
    public GameObject PL_Shop;

    public Material[] Items;


    GameObject Player;

    Spine.Slot Separ, Neyze, Zereh, Sholder;

    SkeletonAnimation SK_A;

    void Start()
    {
        // GetInt returns 0 when the key was never saved, so a first run lands on the selection
        // panel.
        Duel_init.PL_Num = PlayerPrefs.GetInt("CharNum");
        if (Duel_init.PL_Num == 0)
        {
            PL_Select.SetActive(true);
        }
        else
        {
            PL_Char.SetActive(true);
            // PL_Num is 1-based and the child index is 0-based, so character 2 is child 1.
            PL_Char.transform.GetChild(Duel_init.PL_Num - 1).gameObject.SetActive(true);
            SK_A = PL_Char.transform.GetChild(Duel_init.PL_Num - 1).GetComponent<SkeletonAnimation>();
            // These slot names must match the slot names in the Spine skeleton data. The slots are
            // kept in fields for the material cases below.
            Separ = SK_A.Skeleton.FindSlot("separ");
            Neyze = SK_A.Skeleton.FindSlot("nize");
            Zereh = SK_A.Skeleton.FindSlot("zereh");
            Sholder = SK_A.Skeleton.FindSlot("sholder");
            PL_Shop.SetActive(true);
        }
    }

    public void UI_Buttons(int ind)
    {
        switch (ind)
        {
            case 0:
                // This repeats Start's character setup for character 1 and saves the choice, so
                // the next Start skips the selection panel.
                PlayerPrefs.SetInt("CharNum", 1);
                Duel_init.PL_Num = 1;
                PL_Select.SetActive(false);
                PL_Char.SetActive(true);
                PL_Char.transform.GetChild(Duel_init.PL_Num - 1).gameObject.SetActive(true);
                SK_A = PL_Char.transform.GetChild(Duel_init.PL_Num - 1).GetComponent<SkeletonAnimation>();
                Separ = SK_A.Skeleton.FindSlot("separ");
                Neyze = SK_A.Skeleton.FindSlot("nize");
                Zereh = SK_A.Skeleton.FindSlot("zereh");
                Sholder = SK_A.Skeleton.FindSlot("sholder");
                PL_Shop.SetActive(true);
                break;
            case 1:
                // Same as case 0, but for character 2.
                PlayerPrefs.SetInt("CharNum", 2);
                Duel_init.PL_Num = 2;
                PL_Select.SetActive(false);
                PL_Char.SetActive(true);
                PL_Char.transform.GetChild(Duel_init.PL_Num - 1).gameObject.SetActive(true);
                SK_A = PL_Char.transform.GetChild(Duel_init.PL_Num - 1).GetComponent<SkeletonAnimation>();
                Separ = SK_A.Skeleton.FindSlot("separ");
                Neyze = SK_A.Skeleton.FindSlot("nize");
                Zereh = SK_A.Skeleton.FindSlot("zereh");
                Sholder = SK_A.Skeleton.FindSlot("sholder");
                PL_Shop.SetActive(true);
                break;
            case 2:
                // Items is indexed PL_Num-1 in cases 2 to 4 and PL_Num+1 in cases 5 to 7. For
                // character 2 that is Items[1] or Items[3], so Items needs at least PL_Num+2
                // entries.
                SK_A.CustomSlotMaterials[Separ] = Items[Duel_init.PL_Num - 1];
                Duel_init.Separ = Duel_init.PL_Num - 1;
                // The index and flag in Duel_init record which item was chosen for this slot. The
                // material itself only replaces the slot's look on this skeleton.
                Duel_init.F_Separ = true;
                break;
            case 3:
                SK_A.CustomSlotMaterials[Neyze] = Items[Duel_init.PL_Num - 1];
                Duel_init.Neyze = Duel_init.PL_Num - 1;
                Duel_init.F_Neyze = true;
                break;
            case 4:
                SK_A.CustomSlotMaterials[Zereh] = Items[Duel_init.PL_Num - 1];
                // One button dresses both the Zereh and Sholder slots, but only Zereh is recorded
                // in Duel_init.
                SK_A.CustomSlotMaterials[Sholder] = Items[Duel_init.PL_Num - 1];
                Duel_init.Zereh = Duel_init.PL_Num - 1;
                Duel_init.F_Zereh = true;
                break;
            case 5:
                SK_A.CustomSlotMaterials[Separ] = Items[Duel_init.PL_Num + 1];
                Duel_init.Separ = Duel_init.PL_Num + 1;
                Duel_init.F_Separ = true;
                break;
            case 6:
                SK_A.CustomSlotMaterials[Neyze] = Items[Duel_init.PL_Num + 1];
                Duel_init.Neyze = Duel_init.PL_Num + 1;
                Duel_init.F_Neyze = true;
                break;
            case 7:
                SK_A.CustomSlotMaterials[Zereh] = Items[Duel_init.PL_Num + 1];
                SK_A.CustomSlotMaterials[Sholder] = Items[Duel_init.PL_Num + 1];
                Duel_init.Zereh = Duel_init.PL_Num + 1;
                Duel_init.F_Zereh = true;
                break;
            case 8:
                // LoadScene by name requires the scene to be in the build settings.
                SceneManager.LoadScene("Duel");
                break;
            case 9:
                SceneManager.LoadScene("Menu");
                break;
        }

    }
}
