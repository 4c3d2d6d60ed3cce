/// <summary>
/// Values of the animators' AnimState parameter that the aliens set; the runner's and the dog's
/// animators use the same values for running and jumping.
/// </summary>
public enum AlienAnimState
{
    Run = 0,
    Jump = 20
}
