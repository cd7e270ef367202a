/*
 * Screen state contract: Setup runs once, then Init and Dispose around each activation.
 */
using Alchera.FaceLib;

public interface IStateMachine
{
    void Setup();

    void Init();

    void DetectYESAction(ref Context context, ref Alchera.FaceData face);

    void DetectNOAction();

    void Update();

    void Dispose();
}
