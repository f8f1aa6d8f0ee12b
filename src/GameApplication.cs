using thelab.mvc;

/// <summary>
/// Typed accessors over the base application; the casts fail if the base holds a different type.
/// </summary>
public class GameApplication<M, V, C> : GameApplication where M : GameModel where V : GameView where C : GameController
{
	public new M model { get { return (M)base.model; } }
	public new V view  { get { return (V)base.view;  } }
	public new C controller { get { return (C)base.controller; } }
}
