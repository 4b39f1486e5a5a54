using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MyApp.Application.App.Translations
{
    /// <summary>Marker type for the application's shared texts.</summary>
    public class AppTranslation;
}

namespace MyApp.Application.Abstractions.Dtos
{
    /// <summary>A DTO holding an entity's primary key values.</summary>
    public interface IPksDto
    {
        object[] GetPksArray();
    }
}

namespace MyApp.Application.Infrastructure.Interfaces.Commands
{
    /// <summary>Marker for a feature's request.</summary>
    public interface IFeatureReq;

    /// <summary>The response of a command that stores something.</summary>
    public interface IAltaRes
    {
        int ResultCode { get; }
        string ResultMessage { get; }
    }
}

namespace MyApp.Application.Infrastructure.DbMessages
{
    /// <summary>
    /// Maps a database result code to the key of its message. A procedure's own exception comes
    /// back as its small number negated.
    /// </summary>
    public static class DbResultsMap
    {
        public static string GetDbMessageMap(int dbResult) => dbResult switch
        {
            > 0 => "Operació realitzada correctament!",
            0 => "No s'ha pogut realitzar l'operació!",
            -335544517 or (>= -999 and < 0) => "El procediment de la base de dades ha refusat l'operació!",
            -335544336 or -335544345 => "Registre bloquejat per un altre usuari, torna-ho a provar!",
            -335544665 or -335544349 => "Registre duplicat!",
            -335544466 => "Registre relacionat amb altres dades!",
            _ => "Error de la base de dades!",
        };
    }
}

namespace MyApp.Application.Infrastructure.Models
{
    /// <summary>
    /// Base of the view models: change notification, and whether the model is a new record not yet
    /// stored.
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged
    {
        private bool isNewState = true;

        public event PropertyChangedEventHandler? PropertyChanged;

        public bool GetIsNewState() => isNewState;

        public void SetIsNewState(bool value) => isNewState = value;

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}

namespace MyApp.Facade.UI.Abstractions.Infrastructure
{
    /// <summary>Marker for a screen's facade.</summary>
    public interface IFacade;
}
