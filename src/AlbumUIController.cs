/*
 * Keeps two textures for the album's indicator points, plain and selected, assigned in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlbumUIController : MonoBehaviour
{
    public Texture2D indicatorPointTextureCircle;
    public Texture2D indicatorPointTextureSelected;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
      
    }

    public void UpdateIndicatorPoints()
    {
	   
    }

}
