/*
 * Renders SourceCamera's view twice into one render texture, once with a depth shader and once
 * normally, and reads both back into textures. It then turns every pixel into a PixelPoint: the
 * depth encoding is decoded to a distance, the pixel is unprojected to a world position, and the
 * point keeps its colour plus a flag marking far background.
 */
using UnityEngine;

public class RenderWorldspacePoints : MonoBehaviour {
    public struct PixelPoint {
        public Vector3 position;
        public float distance;
        public Color32 color;
        public bool background;

        public PixelPoint(Vector3 position, float distance, Color32 color, bool background) {
            this.position = position;
            this.color = color;
            this.distance = distance;
            this.background = background;
        }
    }

    public Camera SourceCamera;
    public Shader DepthShader;

    public Vector2 Resolution = new Vector2(512, 256);

    RenderTexture Tex;
    Texture2D DepthTex;
    Texture2D ColorTex;

    void Awake() {
        Tex = new RenderTexture((int)Resolution.x, (int)Resolution.y, 24);
        ColorTex = new Texture2D((int)Resolution.x, (int)Resolution.y);
        DepthTex = new Texture2D((int)Resolution.x, (int)Resolution.y);
    }

    public PixelPoint[] Render(float fovMod = 1f) {
        // A disabled temporary camera copies SourceCamera's settings and is destroyed once the
        // readback is done.
        Camera tempCam = gameObject.AddComponent<Camera>();
        tempCam.CopyFrom(SourceCamera);
        tempCam.enabled = false;
        GetComponent<Camera>().targetTexture = Tex;
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
        GetComponent<Camera>().fieldOfView *= fovMod;

        RenderTexture oldActive = RenderTexture.active;
        // ReadPixels copies from the active render texture, so Tex is made active for both reads
        // and the previous one is restored afterwards.
        RenderTexture.active = Tex;

        tempCam.RenderWithShader(DepthShader, null);
        DepthTex.ReadPixels(new Rect(0, 0, Resolution.x, Resolution.y), 0, 0, false);
        DepthTex.Apply();

        tempCam.Render();
        ColorTex.ReadPixels(new Rect(0, 0, Resolution.x, Resolution.y), 0, 0, false);
        ColorTex.Apply();

        RenderTexture.active = oldActive;

        int width = (int)Resolution.x;
        int x = 0;
        int y = 0;
        
        // GetPixels32 returns rows from the bottom up; x and y track that order, so with width
        // 512, index 513 maps to x 1, y 1.
        Color32[] pixelData = DepthTex.GetPixels32();
        Color32[] colorData = ColorTex.GetPixels32();
        PixelPoint[] pixels = new PixelPoint[pixelData.Length];
        for (int i = 0; i < pixelData.Length; i++) {
            bool background;
            float dist = RemapDistance(pixelData[i], out background);
            // The decoded distance is used as the screen-space z, so the point lands that far from
            // the camera.
            Vector3 pos = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(x, y, dist));
            pixels[i] = new PixelPoint(pos, dist, colorData[i], background);
            x++;
            if (x == width) {
                x = 0;
                y++;
            }
        }

        Destroy(tempCam);
        return pixels;
    }

    float RemapDistance(Color data, out bool background) {
        // Channels arrive as 0..1 floats, giving r + g/256 + b/65536; r 0.5 with g and b at 0
        // gives half the far clip distance.
        float distScale = data.b / (float)((256 * 256));
        distScale += data.g / (float)256;
        distScale += data.r;
        background = distScale > 0.99f; // Ignore rasterskybox that returns 255,255,255 -> Equivalent to distance of ~1 or higher
        return distScale * GetComponent<Camera>().farClipPlane;
    }
}
