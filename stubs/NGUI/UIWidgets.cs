// Stand-in for NGUI's widgets (rects, labels, sprites, panels, atlases, fonts): data holders, headless.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }
}

public class UIWidget : UIRect
{
    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    public Vector4 drawRegion
    {
        get { return mDrawRegion; }
        set { mDrawRegion = value; }
    }

    // Nothing is drawn headless, so there is no pixel grid to snap to and no geometry to rebuild.
    public void MakePixelPerfect()
    {
    }

    public void MarkAsChanged()
    {
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] UIFont mFont;

    public string text
    {
        get { return mText; }
        // A null text stays null in this stub, while NGUI's label stores an empty string and marks
        // itself changed.
        set { mText = value; }
    }

    public UIFont font
    {
        get { return mFont; }
        set { mFont = value; }
    }
}

public class UIBasicSprite : UIWidget
{
    [SerializeField] float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        // This stub stores any value, while NGUI clamps the fill amount to the range 0 to 1.
        set { mFillAmount = value; }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName;
    [SerializeField] UIAtlas mAtlas;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }
}

public class UIPanel : UIRect
{
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None
    }
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] Texture mTexture;

    public Texture texture
    {
        get { return mTexture; }
    }
}

public class UIFont : MonoBehaviour
{
}
