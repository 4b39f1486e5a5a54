/*
 * Resolves the header validator that the plug-in registers, and checks which properties an empty
 * quote fails and that a filled one passes.
 */
using FluentValidation;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace Tests;

/// <summary>The header rules of OfertaVentaModelValidator, as registered by the plug-in.</summary>
public class OfertaVentaModelValidatorTests : TestHost
{
    [Fact]
    public void EmptyQuote_FailsEveryRequiredField_FilledQuotePasses()
    {
        var validator = Get<IValidator<OfertaVentaModel>>();
        var model = new OfertaVentaModel();
        // Property names are sorted so that the order in which rules are declared does not matter.
        var failed = validator.Validate(model).Errors.Select(e => e.PropertyName).Order().ToList();
        Assert.Equal(new[] { "CodiClient", "CodiCreditor", "CodiFormaPago", "CodiMagatzem", "CodiRepresentant", "Data" }, failed);
        Assert.All(validator.Validate(model).Errors, e => Assert.Equal("Camp obligatori!", e.ErrorMessage));

        model.Data = new DateTime(2026, 1, 1);
        (model.CodiMagatzem, model.CodiClient, model.CodiRepresentant, model.CodiCreditor) = (1, 1, 1, 1);
        // A whitespace-only payment code still fails, so the rule rejects blank text, not only
        // null or empty values.
        model.CodiFormaPago = " ";
        Assert.Equal("CodiFormaPago", Assert.Single(validator.Validate(model).Errors).PropertyName);
        model.CodiFormaPago = "CON";
        Assert.True(validator.Validate(model).IsValid);
    }
}
