/*
 * Works out the unit price, line total and discount amounts for one document line. It uses the
 * line's own discount percentage and the document's footer percentage, and company settings choose
 * between SAP's PriceBefDi and LineTotal divided by Quantity. "R$" lines are used as they are,
 * while other currencies are multiplied by Rate when it is positive. GetNewUnitPrice can round the
 * line's Quantity in place, and GetNewLineTotal reads Quantity only after calling it.
 */
namespace InvoiceOne.DI.Processes
{
    using Nampula.DI.B1.Documents;
    using System;
    using InvoiceOne.DI.Settings;

    public class Discount
    {
        private readonly int _decimalForPrice;
        private readonly int _decimalForTotal;
        private readonly int _decimalForQuantity;

        private readonly Line _line;
        private readonly decimal _docDiscPrcnt;

        private readonly SettingCompany _settingCompany;

        private const int Round2DecimalPlaces = 2;

        public Discount(Line pLine, decimal pDocDiscPrcnt, SettingCompany pSettingCompany, int pDecimalForPrice,int pDecimalForTotal, int pdecimalForQuantity)
        {
            _line = pLine;
            _docDiscPrcnt = pDocDiscPrcnt;
            _settingCompany = pSettingCompany;
            _decimalForPrice = pDecimalForPrice;
            _decimalForTotal = pDecimalForTotal;
            _decimalForQuantity = pdecimalForQuantity;
        }

        public decimal GetNewUnitPrice()
        {
            var haveDiscountLine = HaveDiscountLine();
            var haveDiscountFooter = HaveDiscountFooter();
            // With "R$" and neither discount, the price is the stored Price, or LineTotal over
            // Quantity when DeveCalcularValorDoItem is set; in that case the quantity is first
            // rounded to _decimalForQuantity and written back to the line.
            if (_line.Currency == "R$" && !haveDiscountLine && !haveDiscountFooter)
            {
                if (_settingCompany.DeveCalcularValorDoItem)
                {
                    _line.Quantity = Math.Round(_line.Quantity,_decimalForQuantity);
                    return Math.Round(_line.LineTotal / _line.Quantity , _decimalForPrice);
                }

                return _line.Price;
            }

            var newUnitPrice = Math.Round(_line.LineTotal / _line.Quantity, _decimalForPrice);

            // When ConsiderarPrecoUnitarioSAP applies, PriceBefDi (times rate) is returned
            // unrounded, skipping the final rounding below.
            if ((_settingCompany.ConsiderDiscountDocumentLine & haveDiscountLine && _settingCompany.ConsiderarPrecoUnitarioSAP) || (_settingCompany.ConsiderarPrecoUnitarioSAP & haveDiscountFooter))
            {
                if (_line.Currency != "R$")
                {
                    var rate = _line.Currency != "R$" & _line.Rate > decimal.Zero ? _line.Rate : 1;
                    return _line.PriceBefDi * rate;
                }
                return _line.PriceBefDi;
            }
                 
            if (_settingCompany.ConsiderDiscountDocumentLine & haveDiscountLine)
            {
                if (_line.Currency == "R$")
                {
                    newUnitPrice = _line.PriceBefDi;
                }
                else
                {
                    var rate = _line.Currency != "R$" & _line.Rate > decimal.Zero ? _line.Rate : 1;
                    newUnitPrice = _line.PriceBefDi * rate;
                }

            }

            return Math.Round(newUnitPrice, _decimalForPrice);
        }

        public decimal GetDiscountFromLine()
        {
            var isDiscountLine = HaveDiscountLine();
            var discLine = default(decimal);
            var rate = _line.Currency != "R$" & _line.Rate > decimal.Zero ? _line.Rate : 1;
            if (isDiscountLine && _settingCompany.ConsiderDiscountDocumentLine)
            {
                var priceBeforeDiscount = Math.Round(_line.PriceBefDi*_line.Quantity*rate, Round2DecimalPlaces) ;
                discLine += Math.Round(priceBeforeDiscount - _line.LineTotal, Round2DecimalPlaces);
                // compensation is whatever the two-place rounding dropped, so the result is
                // exactly priceBeforeDiscount minus LineTotal: 30.00 before discount with
                // LineTotal 26.996 rounds to 3.00, compensation is 0.004, and the result is 3.004.
                var compensation = priceBeforeDiscount - discLine - _line.LineTotal;

                if (compensation != 0) discLine += compensation;
            }

            return discLine;
        }

        public decimal GetDiscountFromLineFooter(decimal discFooter,decimal totalProd, bool naoDestacarDescontoDeRodape = false, bool ehItemGratuito = false)
        {
            if (ehItemGratuito)
            {
                return decimal.Zero;
            }

            // A zero product total returns zero early, which also keeps the division below from
            // dividing by zero.
            if (totalProd == 0)
            {
                return Math.Round(totalProd, Round2DecimalPlaces);
            }

            var haveDiscountFooter = HaveDiscountFooter();
            var discLine = default(decimal);
            // The footer discount is spread in proportion to line totals: discFooter 10 over
            // totalProd 200 gives 0.05, so a LineTotal of 50 gets 2.50. Rounding each line can
            // leave the shares a few cents off discFooter.
            var perItemDiscount = discFooter/totalProd;
            if (haveDiscountFooter && !naoDestacarDescontoDeRodape)
            {
                discLine += Math.Round(_line.LineTotal * perItemDiscount, Round2DecimalPlaces);
            }

            return discLine;
        }

        public decimal GetNewLineTotal()
        {
            var haveDiscountLine = HaveDiscountLine();
            var haveDiscountFooter = HaveDiscountFooter();
            // Recomputes only when a discount applies or the setting asks for it; otherwise the
            // SAP total passes through unrounded.
            if (!haveDiscountLine && !haveDiscountFooter && !_settingCompany.DeveCalcularValorDoItem)
            {
                return _line.LineTotal;
            }

            var newUnitPrice =  GetNewUnitPrice();
            return Math.Round(newUnitPrice*_line.Quantity, _decimalForTotal);
        }

        private  bool HaveDiscountLine()
        {
            return _line.DiscPrcnt > 0;
        }

        private  bool HaveDiscountFooter()
        {
            // The document percentage counts only when it is greater than 1, while a line discount
            // counts for any positive value.
            return _docDiscPrcnt > 1;
        }
    }
}
