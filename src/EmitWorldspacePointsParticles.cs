/*
 * Spawns one particle per world-space point produced by RenderWorldspacePoints. It colours each
 * particle from the sampled pixel, sizes it by that point's depth and thins out background points.
 * Trigger lets an EventSource fire an emission.
 */
using UnityEngine;

public class EmitWorldspacePointsParticles : MonoBehaviour, IEventTarget {
    public RenderWorldspacePoints worldspacePointRenderer;
    public ParticleSystem particleSystem;
    public float ParticleSize;
    public bool DecimateBackgroundPoints;

    public void Emit() {
        Emit(worldspacePointRenderer.Render());
    }

    public void Emit(RenderWorldspacePoints.PixelPoint[] points) {
        foreach (RenderWorldspacePoints.PixelPoint point in points) {
            // When decimation is on, a background point survives only if the random value is at
            // most 0.1, so about one in ten is kept.
            if (point.background && DecimateBackgroundPoints && UnityEngine.Random.value > 0.1f)
            {
                continue;
            }
            // Size scales with the point's distance, and the lifetime is random between 10 and 20.
            particleSystem.Emit(point.position,
                (Vector3.one * 0.025f).Random(true),
                ParticleSize * point.distance,
                UnityEngine.Random.Range(10f, 20f), point.color);
        }
    }

    public void Trigger() {
        Emit();
    }
}
