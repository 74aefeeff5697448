/*
 * Builds a square tile map of random normal, blocking and tower tiles, ringed by a border of
 * blocking tiles. Tiles are laid out in world space at the origin with the map unparented. The map
 * is then reattached and offset so the inner grid is centred on its parent. Tower tiles are
 * collected in towers and linked to MainScript for ownership and flags.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MapGenerator : MonoBehaviour
{
    public List<GameObject> normalElements = new List<GameObject>();
    public List<GameObject> blockingElements = new List<GameObject>();
    public List<GameObject> towerElements = new List<GameObject>();

    public float tileSize;
    public int sideLength;
    public int borderThickness = 2;

    public int blockedTilesCount;
    int towerCount;

    private List<GameObject> elements = new List<GameObject>();

    public List<GameObject> towers = new List<GameObject>();

    public GameObject UnitPrefab;

    public MainScript ms;

    Transform orgParent;

    public void GenerateMap(int side)
    {
        // Detaching and zeroing the transform lets tile world positions below equal their local
        // positions once reparented.
        orgParent = transform.parent;
        transform.parent = null;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        foreach (Transform item in transform)
        {
            Destroy(item.gameObject);
        }
        elements.Clear();
        towers.Clear();
        
        // One tower per side cell. For example, sideLength 5 with 3 blocked tiles gives 25 cells:
        // 17 normal, 3 blocked and 5 towers.
        towerCount = sideLength;
        // The element counts use sideLength while the grid uses side, so callers pass sideLength
        // for the two to match.
        int elementCount = sideLength * sideLength - (blockedTilesCount + towerCount);
        for (int i = 0; i < elementCount; i++)
        {
            elements.Add(normalElements[Random.Range(0, normalElements.Count)]);
        }

        for (int i = 0; i < blockedTilesCount; i++)
        {
            elements.Add(blockingElements[Random.Range(0, blockingElements.Count)]);
        }


        for (int i = 0; i < towerCount; i++)
        {
            GameObject g = towerElements[Random.Range(0, towerElements.Count)];
            

            elements.Add(g);
        }

        // Sorting by a random key shuffles the element list.
        elements = elements.OrderBy(x => Random.value).ToList();

        int ei = sideLength * sideLength;

        // With side 5 and borderThickness 2, x and z run from -1 to 7. The inner cells 1 to 5 draw
        // from the shuffled list, counting ei down from 25, and the two-cell ring gets random
        // blocking tiles.
        for (int x = 1-borderThickness; x < side+ 1+borderThickness; x++)
        {
            for (int z = 1 - borderThickness; z < side + 1 + borderThickness; z++)
            {
                if (x > 0 && x < side+1 && z > 0 && z < side+1)
                {
                    GenerateTile(new Vector3(x * tileSize, 0, z * tileSize), elements[--ei]);
                }
                else
                {
                    GenerateTile(new Vector3(x * tileSize, 0, z * tileSize), blockingElements[Random.Range(0, blockingElements.Count)]);
                }
                
            }
        }

        transform.parent = orgParent;
        transform.rotation = orgParent.rotation;
        transform.position = orgParent.position;
        // This shifts by -(side/2 + 0.5) tiles on x and z. For example, side 5 with tileSize 1
        // moves by -3, centring inner cells 1 to 5 on the parent.
        transform.localPosition += new Vector3(sideLength / 2f, 0, sideLength / 2f) * -1 * tileSize;
        transform.localPosition -= new Vector3(0.5f, 0.0f,0.5f) * tileSize;

    }

    public void GenerateTile(Vector3 position, GameObject tile)
    {
        GameObject go = Instantiate(tile, transform);
        go.transform.position = position;
        // A small random height jitter of up to ±0.008 is applied.
        go.transform.position += new Vector3(0, Random.Range(-0.008f, 0.008f), 0);
        // The integer Random.Range excludes its max, so the rotation is 0, 90 or 180 degrees.
        go.transform.rotation = Quaternion.Euler(0, Random.Range(0,3) * 90, 0);

        if(go.GetComponent<Tower>() != null)
        {
            // The suffix is the tower's index in towers.
            go.name += "__" + towers.Count.ToString();
            go.GetComponent<Tower>().mainscript = ms;
            towers.Add(go);
        }
        
    }

    public void SpawnUnits(int number = 1)
    {
        
    }

}
