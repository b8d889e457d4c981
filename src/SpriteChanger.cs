/*
 * Shows a character sheet of 3 columns and 4 rows on the SpriteRenderer of its object, row 0 at
 * the top: frames 0-2 face down, 3-5 left, 6-8 right, 9-11 up. PlayAnimation steps through a
 * range of frames in Update and keeps going when it is asked for the range already playing. The
 * sheet comes from the avatar database (SetAvatar) or is given directly (SetAvatarNPC); frame i is
 * named <sheet name>_i, the avatar's sheet being named by its id.
 */
using System;
using UnityEngine;

public class SpriteChanger : MonoBehaviour
{
    /// <summary>
    /// Frames per second at animation speed 1.
    /// </summary>
    [SerializeField] private float framesPerSecond = 6f;

    private SpriteRenderer rend;
    private Sprite[] frames;
    private int startFrame = 0;
    private int endFrame = 0;
    private bool loop = false;
    private float speed = 1f;
    private int currentFrame = 0;
    private float frameTimer = 0f;

    void Awake()
    {
        rend = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (endFrame - startFrame < 2)
        {
            return;
        }

        frameTimer += Time.deltaTime;
        float frameTime = 1f / (framesPerSecond * speed);
        if (frameTimer < frameTime)
        {
            return;
        }

        frameTimer -= frameTime;
        currentFrame++;
        if (currentFrame >= endFrame)
        {
            currentFrame = loop ? startFrame : endFrame - 1;
        }
        ShowFrame();
    }

    /// <summary>
    /// Plays frames startFrame to endFrameExclusive - 1; an empty range shows startFrame alone.
    /// </summary>
    public void PlayAnimation(int startFrame, int endFrameExclusive, bool loop, float speed)
    {
        this.loop = loop;
        this.speed = speed;

        if (startFrame == this.startFrame && endFrameExclusive == endFrame)
        {
            return;
        }

        this.startFrame = startFrame;
        endFrame = endFrameExclusive;
        currentFrame = startFrame;
        frameTimer = 0f;
        ShowFrame();
    }

    public void SetAvatar(string avatarId)
    {
        AvatarAPIHandler avatarAPIHandler = GetComponent<AvatarAPIHandler>();
        if (!avatarAPIHandler)
        {
            avatarAPIHandler = gameObject.AddComponent<AvatarAPIHandler>();
        }

        StartCoroutine(avatarAPIHandler.GetAvatarData(avatarId, (avatarData) =>
        {
            if (avatarData == null)
            {
                return;
            }

            byte[] imageData = Convert.FromBase64String(avatarData.Data);
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(imageData);
            tex.name = avatarId;
            SetSheet(tex);
        }));
    }

    public void SetAvatarNPC(Texture2D sheet)
    {
        SetSheet(sheet);
    }

    // The top-left frame: the first frame facing down.
    public Sprite GetAvatarProfilePicture()
    {
        return frames[0];
    }

    private void SetSheet(Texture2D sheet)
    {
        int frameWidth = sheet.width / 3;
        int frameHeight = sheet.height / 4;

        frames = new Sprite[12];
        for (int row = 0; row < 4; row++)
        {
            for (int col = 0; col < 3; col++)
            {
                Rect rect = new Rect(col * frameWidth, sheet.height - (row + 1) * frameHeight, frameWidth, frameHeight);
                frames[row * 3 + col] = Sprite.Create(sheet, rect, Vector2.one * 0.5f);
                frames[row * 3 + col].name = sheet.name + "_" + (row * 3 + col);
            }
        }
        ShowFrame();
    }

    private void ShowFrame()
    {
        if (frames != null)
        {
            rend.sprite = frames[currentFrame];
        }
    }
}
