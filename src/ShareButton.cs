/*
 * A share panel for the game-over screenshot. It stays hidden until CaptureScreen reports that the
 * image file is saved. It then resizes itself to the screen's aspect ratio, loads the PNG from
 * disk into a sprite and appears. Share sends a store-page link built from the application
 * identifier, along with the screenshot file.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareButton : MonoBehaviour
{
    [SerializeField]
    Image image;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);

        Singleton<CaptureScreen>.Instance.onSaveDone += OnScreenShotExist;
        // The button is subscribed before WaitUntilDone is called, so the save event can reach it.
        Singleton<CaptureScreen>.Instance.WaitUntilDone();

    }

    private void OnDestroy()
    {
        var captureScreen = Singleton<CaptureScreen>.Instance;
        if (captureScreen != null)
        {
            Singleton<CaptureScreen>.Instance.onSaveDone -= OnScreenShotExist;
            Singleton<CaptureScreen>.Instance.CancelWaitUntilDone();
        }
    }

    void OnScreenShotExist()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        var size = rectTransform.sizeDelta;
        // The height is fitted to the screen's aspect ratio; a width of 300 on a 1080×1920 screen
        // gives 300 / 1080 × 1920 ≈ 533.
        size.y = size.x / Screen.width * Screen.height;
        rectTransform.sizeDelta = size;

        Sprite sprite = LoadNewSprite(Singleton<CaptureScreen>.Instance.FilePath);

        image.sprite = sprite;

        gameObject.SetActive(true);
    }

    public Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 100.0f)
    {
        Texture2D SpriteTexture = LoadTexture(FilePath);
        // The pivot is the bottom-left corner and the rectangle covers the whole texture.
        Sprite NewSprite = Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(0, 0), PixelsPerUnit);
        return NewSprite;
    }

    public static Texture2D LoadTexture(string filePath)
    {
        // Returns null when the file does not exist.
        Texture2D tex2D = null;
        if (System.IO.File.Exists(filePath))
        {
            byte[] fileData = System.IO.File.ReadAllBytes(filePath);
            // The 2×2 size is only a start; LoadImage replaces it with the image's own size.
            tex2D = new Texture2D(2, 2);
            tex2D.LoadImage(fileData);
        }
        return tex2D;
    }

    public void Share()
    {
        string link = "https://play.google.com/store/apps/details?id=" + Application.identifier;
        NativeShare.Share(string.Format("Ballz GO\n{0}", link), Singleton<CaptureScreen>.Instance.FilePath, null, string.Empty, "image/png", true, string.Empty);

    }
}
