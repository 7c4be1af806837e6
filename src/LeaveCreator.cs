/*
 * Randomly decorates each active child tagged "BambooPiece" with at most one of its first five
 * children, mirrored half the time. OnEnable caches the tagged children by their child index and
 * then calls SetLeaves; SetLeaves can also be called again to reroll. Each piece gets one roll
 * from 0 to 19: child 0 for 1 in 20, child 1 for 2 in 20, child 2 for 1 in 20, child 3 for 1 in
 * 20, child 4 for 5 in 20, and no leaf for the remaining 10 in 20.
 */
using UnityEngine;

public class LeaveCreator : MonoBehaviour {

    /// <summary>
    /// Same length as the child count. Slot i holds child i only if it is tagged, otherwise null,
    /// so the indices match GetChild.
    /// </summary>
    Transform[] bambooPieces;

    void OnEnable()
    {
        // Rebuilt on every enable, so the cache follows the children present at that moment.
        bambooPieces = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).tag == "BambooPiece")
            {
                bambooPieces[i] = transform.GetChild(i);
            }
        }

        SetLeaves();
    }

    public void SetLeaves ()
    {
        // Indexes the cached array by the current childCount, so children must not be added
        // between OnEnable and this call.
        for (int i = 0; i < transform.childCount; i++)
        {
            // Untagged and inactive pieces are skipped and keep whatever leaf state they already
            // had.
            if (bambooPieces[i] != null && bambooPieces[i].gameObject.activeSelf)
            {
                // The int overload excludes the upper bound, so values run from 0 to 19.
                int leaveChance = Random.Range(0, 20);
                // Gives 0 or 1, a 50% chance of mirroring.
                bool flipX = Random.Range(0, 2) == 0 ? true : false;

                switch (leaveChance)
                {
                    // Every branch first hides all of the piece's children, so at most one leaf is
                    // visible afterwards.
                    case 0:
                        for (int j = 0; j < bambooPieces[i].childCount; j++)
                        {
                            bambooPieces[i].GetChild(j).gameObject.SetActive(false);
                        }
                        bambooPieces[i].GetChild(0).gameObject.SetActive(true);
                        if (flipX)
                        {
                            // A negative x scale mirrors the leaf horizontally.
                            bambooPieces[i].GetChild(0).transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            // Resetting to Vector3.one clears any mirroring left by an earlier
                            // call.
                            bambooPieces[i].GetChild(0).transform.localScale = Vector3.one;
                        }

                        break;
                    case 1:
                    case 2:
                        for (int j = 0; j < bambooPieces[i].childCount; j++)
                        {
                            bambooPieces[i].GetChild(j).gameObject.SetActive(false);
                        }
                        bambooPieces[i].GetChild(1).gameObject.SetActive(true);
                        if (flipX)
                        {
                            bambooPieces[i].GetChild(1).transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            bambooPieces[i].GetChild(1).transform.localScale = Vector3.one;
                        }

                        break;
                    case 3:
                        for (int j = 0; j < bambooPieces[i].childCount; j++)
                        {
                            bambooPieces[i].GetChild(j).gameObject.SetActive(false);
                        }
                        bambooPieces[i].GetChild(2).gameObject.SetActive(true);
                        if (flipX)
                        {
                            bambooPieces[i].GetChild(2).transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            bambooPieces[i].GetChild(2).transform.localScale = Vector3.one;
                        }

                        break;
                    case 4:
                        for (int j = 0; j < bambooPieces[i].childCount; j++)
                        {
                            bambooPieces[i].GetChild(j).gameObject.SetActive(false);
                        }
                        bambooPieces[i].GetChild(3).gameObject.SetActive(true);
                        if (flipX)
                        {
                            bambooPieces[i].GetChild(3).transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            bambooPieces[i].GetChild(3).transform.localScale = Vector3.one;
                        }

                        break;
                    // Five of the twenty values land here, making child 4 the most common leaf;
                    // the piece needs at least five children.
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        for (int j = 0; j < bambooPieces[i].childCount; j++)
                        {
                            bambooPieces[i].GetChild(j).gameObject.SetActive(false);
                        }
                        bambooPieces[i].GetChild(4).gameObject.SetActive(true);
                        if (flipX)
                        {
                            bambooPieces[i].GetChild(4).transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            bambooPieces[i].GetChild(4).transform.localScale = Vector3.one;
                        }

                        break;
                    // Rolls 10 to 19, half of all cases, leave the piece with no leaf.
                    default:
                        for (int j = 0; j < bambooPieces[i].childCount; j++)
                        {
                            bambooPieces[i].GetChild(j).gameObject.SetActive(false);
                        }

                        break;
                }
            }

        }
    }
	



}
