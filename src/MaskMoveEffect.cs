/*
 * Plays a horizontal wipe in which two masks slide left while the images they reveal stay fixed on
 * the background. Init parents the images and wave under the masks, places the incoming mask one
 * width to the right and starts motion. FixedUpdate moves both masks each physics step until the
 * incoming mask is half a width past the left. End then hands everything back to the background
 * and disables the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaskMoveEffect : MonoBehaviour
{
    private RectTransform maskIn;
    private RectTransform maskOut;
    private RectTransform imageIn;
    private RectTransform imageOut;
    private RectTransform standStageBackGround;
    private RectTransform wave;

    private float waveSpeed;
    private bool isMove;
    /// <summary>
    /// Read from maskIn in Init; the step size scales with it.
    /// </summary>
    private float width;   // mask width

    private void Awake()
    {
        isMove = false;
    }

    public void Init(RectTransform standStageBackGround, RectTransform maskIn, RectTransform imageIn, RectTransform maskOut, RectTransform imageOut, RectTransform wave, float waveSpeed)
    {
        this.wave = wave;
        this.maskIn = maskIn;
        this.maskOut = maskOut;
        this.imageIn = imageIn;
        this.imageOut = imageOut;
        this.waveSpeed = waveSpeed;
        this.standStageBackGround = standStageBackGround;

        // Reset location
        this.maskIn.localPosition = new Vector3(this.maskIn.rect.width, 0, 0);
        this.wave.localPosition = new Vector3(this.maskIn.rect.width / 2, 0, 0);
        this.imageIn.SetParent(maskIn);
        width = this.maskIn.rect.width;

        // Reset location
        this.maskOut.localPosition = new Vector3(0, 0, 0);
        this.imageOut.SetParent(maskIn);
        
        
        this.maskIn.gameObject.SetActive(true);
        this.maskOut.gameObject.SetActive(true);
        this.imageIn.SetParent(maskIn);
        Image bgIn = this.imageIn.gameObject.GetComponent<Image>();
        Color color = bgIn.color;
        color.a = 1f;
        bgIn.color = color;

        
        this.imageOut.SetParent(maskOut);
        this.imageIn.gameObject.SetActive(true);
        this.maskOut.gameObject.SetActive(true);

        
        this.wave.gameObject.SetActive(true);
        this.wave.SetParent(maskIn);

        isMove = true;
    }

    private void FixedUpdate()
    {
        if (isMove)
        {
            // Detaching before the move and reattaching after keeps the images' world positions
            // fixed, so the mask edge sweeps over a still image.
            imageIn.SetParent(standStageBackGround);
            imageOut.SetParent(standStageBackGround);
            // Each fixed step moves waveSpeed * width, e.g. 0.01 * 800 = 8 units.
            maskIn.Translate(Vector2.left * waveSpeed * width);
            maskOut.Translate(Vector2.left * waveSpeed * width);
            imageIn.SetParent(maskIn);
            imageOut.SetParent(maskOut);

            // The mask starts at +width and stops at -width/2, a travel of 1.5 widths. At unit
            // scale that takes about 1.5 / waveSpeed steps, e.g. 150 steps at 0.01.
            if (maskIn.localPosition.x <= -maskIn.rect.width / 2f)
            {
                isMove = false;
                // end Active
                End();
            }
        }
    }

    private void End()
    {
        imageIn.SetParent(standStageBackGround);
        imageOut.SetParent(standStageBackGround);
        wave.SetParent(standStageBackGround);

        imageOut.gameObject.SetActive(false);
        imageIn.gameObject.SetActive(true);

        maskOut.gameObject.SetActive(false);
        maskIn.gameObject.SetActive(false);
        wave.gameObject.SetActive(false);

        // Disabling the component stops further FixedUpdate calls.
        this.enabled = false;
    }
}
