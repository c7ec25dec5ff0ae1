// Stands in for the DOTween tweening package (namespace DG.Tweening); the game only imports the namespace.
namespace DG.Tweening
{
	public static class DOTween
	{
	}
}
