using FluentValidation;
using Microsoft.Extensions.Localization;
using MyApp.Common.Enums;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.Application.App.Translations;

namespace MyApp.OfertesVentaFormStd.Plugin.Validators;

/// <summary>
/// Validador per <see cref="OfertaVentaModel"/>
/// </summary>
public class OfertaVentaModelValidator 
  : AbstractValidator<OfertaVentaModel>
{

  /// <summary>
  /// Every header field is required. The date must be later than DateTime's default value, and
  /// numeric codes must be positive, so 0 counts as missing. The payment method code is text and is
  /// rejected when it is null or whitespace.
  /// </summary>
  public OfertaVentaModelValidator(IStringLocalizer<OfertaVentaModelValidator> localizer,
   IStringLocalizer<AppTranslation> gLocalizer)
  {
    //Data
    RuleFor(x => x.Data)
      .Must(x => x > new DateTime(1, 1, 1))
      .WithMessage(x => gLocalizer["Camp obligatori!"]);

    //CodiMagatzem
    RuleFor(x => x.CodiMagatzem)
      .GreaterThan(0)
      .WithMessage(x => gLocalizer["Camp obligatori!"]);

    //CodiClient
    RuleFor(x => x.CodiClient)
      .GreaterThan(0)
      .WithMessage(x => gLocalizer["Camp obligatori!"]);

    // Codi Forma Pago
    RuleFor(x => x.CodiFormaPago)
        .Must(x=> !string.IsNullOrWhiteSpace(x))
        .WithMessage(x => gLocalizer["Camp obligatori!"]);

    // Codi Representant
    RuleFor(x => x.CodiRepresentant)
       .GreaterThan(0)
       .WithMessage(x => gLocalizer["Camp obligatori!"]);

    
    // Codi Creditor
    RuleFor(x => x.CodiCreditor)
       .GreaterThan(0)
       .WithMessage(x => gLocalizer["Camp obligatori!"]);
    
  }
}

/// <summary>
/// Validador per <see cref="OfertaVentaArticleModel"/>
/// </summary>
public class OfertaVentaArticleModelValidator
  : AbstractValidator<OfertaVentaArticleModel>
{
  /// <summary>
  /// The serial/lot number is required only when an article code is set and the type is not
  /// TipusSerialEnum.NoGestionar. The ±1 rule applies only to NumSerie articles that already have a number,
  /// so a blank number reports only the missing field. The non-zero check and the ±1 check both
  /// target Quantitat2, so 0 on a serial article fails only the non-zero rule.
  /// </summary>
  public OfertaVentaArticleModelValidator(IStringLocalizer<OfertaVentaModelValidator> localizer,
   IStringLocalizer<AppTranslation> gLocalizer)
  {
    // Codi Article
    RuleFor(request => request.CodiArticle)
      .Must(x => !string.IsNullOrWhiteSpace(x)).WithMessage(x => gLocalizer["Camp obligatori!"]);

    // NumSerieLot
    RuleFor(request => request.NumSerieLot).Must(x => !string.IsNullOrWhiteSpace(x))
      .When(x => !string.IsNullOrWhiteSpace(x.CodiArticle) &&
        x.TipusSerial != TipusSerialEnum.NoGestionar)
        .WithMessage(x => gLocalizer["Camp obligatori!"]);

    // Quantitat
    RuleFor(request => request.Quantitat2).NotEqual(0m)
      .WithMessage(x => gLocalizer["Quantitat no pot ser 0!"]);

    // Codi IVA
    RuleFor(request => request.CodiTipusIva).GreaterThan(0).WithMessage(x => gLocalizer["Camp obligatori!"]);

    // Quantitat d'un article serialitzat per Nº de Serie
    RuleFor(request=> request.Quantitat2).Must(x => x.Equals(-1 ) || x.Equals(1))
      .When(x=> !string.IsNullOrWhiteSpace(x.CodiArticle) && 
      !string.IsNullOrWhiteSpace(x.NumSerieLot) &&
      x.TipusSerial == TipusSerialEnum.NumSerie)
      .WithMessage(x => gLocalizer["Un article serialitzat per Nº de Serie ha de tenir quantitat ± 1!"]);

    // Descripcio
    RuleFor(request => request.Descripcio)
      .Must(x => !string.IsNullOrWhiteSpace(x))
      .WithMessage(x => gLocalizer["Camp obligatori!"]);
    
    
  }

}
