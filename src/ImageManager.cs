using UnityEngine;

/// <summary>
/// Image loading callbacks.
/// </summary>
public static class ImageManager
{
    /// <summary>
    /// Called once an image has loaded; tex is null when it could not be.
    /// </summary>
    public delegate void ImageLoadFinishedHandler(string texName, Texture2D tex);
}
