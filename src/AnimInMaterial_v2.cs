/*
 * Plays a sprite-sheet animation by moving the main texture's offset and scale across a grid of
 * uvAnimationTileX by uvAnimationTileY tiles at framesPerSecond. Each full pass of the sheet
 * counts down times, or repeats without end when times is -1. Before each pass the texture is
 * hidden for delay seconds, and once times reaches 0 the scale stays at zero, which hides it.
 * PlayFromBegin and StopAndGoToBegin reset the frame clock and switch the object on or off.
 */
using UnityEngine;

public class AnimInMaterial_v2 : MonoBehaviour
{
    private int index = 0;
    //總共有幾張圖
    public int uvAnimationTileX = 24;
    public int uvAnimationTileY = 1;
    public float framesPerSecond = 10.0f;
    public float delay = 0.0f;
    /// <summary>
    /// -1 loops without end, a positive value is the number of passes left, and 0 keeps the texture
    /// hidden.
    /// </summary>
    public int times = -1;
    private float count = 0;
    private float time = 0;
    private float delayTime = 0;


    void Awake()
    {
    }


    // Use this for initialization
    void Start()
    {
        Init();
        // Init places tile 0, then the scale is zeroed so nothing shows until Update sets a real
        // scale.
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", Vector2.zero);
    }


    // Update is called once per frame
    void Update()
    {
        // This is the length of one pass in seconds. With the defaults it is 24 * 1 / 10 = 2.4 s.
        float duona = uvAnimationTileX * uvAnimationTileY / framesPerSecond;
        if (times > 0 || times == -1)
        {
            //active being true is for initial
            if (gameObject.activeSelf == false)
                return;
            if (delayTime < delay)
            {
                delayTime += Time.deltaTime;
                GetComponent<Renderer>().material.SetTextureScale("_MainTex", Vector2.zero);
                return;
            }
            count += Time.deltaTime; // Time with fps. (Fixed fps).
            // The frame number comes from the elapsed playing time. For example, count 3.05 s at
            // 10 fps gives frame 30, which the next step wraps to 30 % 24 = 6.
            index = (int)(count * framesPerSecond);
            // Repeat when exhausting all frames.
            index = index % (uvAnimationTileX * uvAnimationTileY);

            // Size of every tile on the texture.
            Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

            // Calculate index in a 2d-array.
            float u = index % uvAnimationTileX;
            // Integer division gives the row and the remainder gives the column. With a single
            // row, v stays 0 for every frame.
            float v = index / uvAnimationTileX;

            // 修正sprite在Y軸有時會翻轉而看不到的問題
            Vector2 offset = new Vector2((1.0f / uvAnimationTileX) * u, 1.0f - size.y - (v * size.y));

            //整張duona秒，times是指為要duona幾秒
            time += Time.deltaTime;
            // The pass timer runs separately from count, so the frame index is not reset when a
            // pass ends. Only delayTime is cleared, which brings back the hidden delay before the
            // next pass.
            if (time > duona && times > 0)
            {
                time = 0;
                times -= 1;
                delayTime = 0;
            }
            else if (time > duona && times == -1)
            {

                time = 0;
                delayTime = 0;
            }
            GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
            GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
        }
        else
        {
            GetComponent<Renderer>().material.SetTextureScale("_MainTex", Vector2.zero);

        }

    }

    public void PlayFromBegin(int _times = -1)
    {
        times = _times;
        // Clearing count restarts from frame 0, while time and delayTime keep their values.
        count = 0;
        this.gameObject.SetActive(true);
    }

    public void StopAndGoToBegin()
    {
        count = 0;
        this.gameObject.SetActive(false);
    }

    public void Init()
    {
        index = 0;

        // Size of every tile on the texture.
        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

        // split into horizontal and vertical index
        float u = index % uvAnimationTileX;
        float v = index / uvAnimationTileX;

        // 修正sprite在Y軸有時會翻轉而看不到的問題
        Vector2 offset = new Vector2((1.0f / uvAnimationTileX) * u, 1.0f - size.y - (v * size.y));
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);

    }
}
