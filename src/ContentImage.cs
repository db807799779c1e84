using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads a content image (under Content/, through FileManager) into the Image of its object.
/// </summary>
public class ContentImage : MonoBehaviour
{
    /// <summary>
    /// onLoaded is called once the load ends, loaded or not. hideWhileLoading hides the image until
    /// the new one is shown.
    /// </summary>
    public void LoadImage(string path, ImageManager.ImageLoadFinishedHandler onLoaded = null, bool hideWhileLoading = false)
    {
        Image image = GetComponent<Image>();
        if (hideWhileLoading)
            image.enabled = false;
        FileManager.Instance.GetImageFileAsync(path, (texName, tex) =>
        {
            if (tex != null)
                image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            image.enabled = true;
            if (onLoaded != null)
                onLoaded(texName, tex);
        });
    }
}
