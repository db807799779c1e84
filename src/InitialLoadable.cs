/// <summary>
/// Base for managers loaded at startup: LoadContent does the work, and a subclass sets _isLoaded
/// and calls OnLoadingComplete to raise LoadingComplete.
/// </summary>
public abstract class InitialLoadable
{
	public delegate void SimpleCallBack();

	protected bool _isLoaded;

	public event SimpleCallBack LoadingComplete;

	public bool IsLoaded
	{
		get
		{
			return _isLoaded;
		}
		set
		{
			_isLoaded = value;
		}
	}

	public virtual void LoadContent()
	{
	}

	protected void OnLoadingComplete()
	{
		if (this.LoadingComplete != null)
		{
			this.LoadingComplete();
		}
	}
}
