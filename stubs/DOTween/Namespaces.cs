// Stand-in for DOTween's DG and DG.Tweening.Core namespaces (DOTween not available here): the game only names them in usings.
namespace DG.Tweening.Core
{
    /// <summary>What a DOTweenAnimation animates, as chosen in its inspector.</summary>
    public enum DOTweenAnimationType
    {
        None,
        Move,
        LocalMove,
        Rotate,
        LocalRotate,
        Scale,
        Color,
        Fade,
        Text,
        PunchPosition,
        PunchScale,
        ShakePosition,
        ShakeScale
    }
}
