// Stand-in for Blazored.FluentValidation's FluentValidationValidator: validates the cascading EditContext's
// model with the IValidator<T> registered for its runtime type. Only what this project uses.
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

public class FluentValidationValidator : ComponentBase, IDisposable
{
    private EditContext? _context;
    private ValidationMessageStore? _store;
    private IValidator? _validator;

    [CascadingParameter] public EditContext? CurrentEditContext { get; set; }
    [Inject] public IServiceProvider Services { get; set; } = default!;

    protected override void OnParametersSet()
    {
        if (CurrentEditContext == null)
            throw new InvalidOperationException("FluentValidationValidator must be placed inside an EditForm.");
        if (ReferenceEquals(CurrentEditContext, _context)) return;
        Detach();
        _context = CurrentEditContext;
        _store = new ValidationMessageStore(_context);
        // The validator comes only from the service provider, for the model's runtime type, and
        // when none is registered nothing is validated. Blazored's component can instead take a
        // validator as a parameter or find one by scanning assemblies.
        _validator = Services.GetService(typeof(IValidator<>).MakeGenericType(_context.Model.GetType())) as IValidator;
        _context.OnValidationRequested += OnValidationRequested;
        _context.OnFieldChanged += OnFieldChanged;
    }

    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        if (_validator == null) return;
        _store!.Clear();
        foreach (var error in Validate())
            _store.Add(new FieldIdentifier(_context!.Model, error.PropertyName), error.ErrorMessage);
        _context!.NotifyValidationStateChanged();
    }

    // The whole model is validated; only the changed field's messages are replaced.
    private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        if (_validator == null) return;
        var field = e.FieldIdentifier;
        _store!.Clear(field);
        foreach (var error in Validate())
            if (error.PropertyName == field.FieldName || error.PropertyName.EndsWith("." + field.FieldName))
                _store.Add(field, error.ErrorMessage);
        _context!.NotifyValidationStateChanged();
    }

    private List<global::FluentValidation.Results.ValidationFailure> Validate() =>
        _validator!.Validate(new ValidationContext<object>(_context!.Model)).Errors;

    private void Detach()
    {
        if (_context == null) return;
        _context.OnValidationRequested -= OnValidationRequested;
        _context.OnFieldChanged -= OnFieldChanged;
        _store?.Clear();
    }

    public void Dispose() => Detach();
}
