namespace CanalDeNoticiasMSDNv2.ViewModels
{
    /// <summary>
    /// Base de los modelos de vista de la aplicación.
    /// </summary>
    public abstract class ViewModelBase
    {
    }
}
