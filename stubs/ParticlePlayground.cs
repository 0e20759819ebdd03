// Stand-in for the Particle Playground package: the type alone, as the scripts use it for a field.
namespace ParticlePlayground
{
    public enum BRUSHDETAILC { Perfect, High, Medium, Low }
}
