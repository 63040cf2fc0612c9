/*
 * Tests ApplicationRateCalculator with no server, setting a list of rate rows and a list of
 * fields. GetFieldValues and SetFieldValue address a field by its position in that list, and the
 * last field, of type 5, shows the result. The first test walks through choosing product, pest,
 * rate and tank. The theory gives each input a fixed current value and checks every formula id.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
using Xunit;

namespace Norritor.PPM.Tests
{
    [Collection("AppSession")]
    public class SharedLibraryCalculationTests
    {
        /// <summary>
        /// When a value is given it becomes the field's current value, with the same string as its
        /// id, text and value. Formulas can then read it without any rate row supplying it.
        /// </summary>
        private static CalculationField Field(int id, int type, string idField = "", string textField = "", string valueField = "", string value = null) =>
            new CalculationField { CalculationFieldId = id, CalculationFieldTypeId = type, IdField = idField, TextField = textField, ValueFiled = valueField,
                CurrentValue = value == null ? null : new CalculationFieldItem(0, value, value, value) };

        [Fact]
        public void Earlier_fields_narrow_the_rates_and_the_result_field_shows_formula_or_RTU()
        {
            using (SharedLibraryTestPlatform.Start())
            {
                var rates = new List<ApplicationCalculationRate>
                {
                    new ApplicationCalculationRate { Id = 1, ProductId = 10, ProductName = "Alpha", PestId = 1, PestName = "Ant", ApplicationRate = "4", TankSizeValue = "2.5", ResultFormulaId = 5, ResultUnit = "L" },
                    new ApplicationCalculationRate { Id = 2, ProductId = 10, ProductName = "Alpha", PestId = 2, PestName = "Wasp", ApplicationRate = "6", TankSizeValue = "2", ResultFormulaId = null, ResultUnit = "L" },
                    new ApplicationCalculationRate { Id = 3, ProductId = 20, ProductName = "Beta", PestId = 3, PestName = "Bee", ApplicationRate = "1", TankSizeValue = "1", ResultFormulaId = 5, ResultUnit = "L" },
                };
                var calculator = new ApplicationRateCalculator
                {
                    ApplicationCalculationRates = rates,
                    CalculationFields = new List<CalculationField>
                    {
                        Field(1, 1, "ProductId", "ProductName"),
                        Field(2, 1, "PestId", "PestName"),
                        Field(7, 3, "Id", "ApplicationRate", "ApplicationRate"),
                        Field(6, 3, "Id", "TankSizeValue", "TankSizeValue"),
                        Field(30, 5, "ResultFormulaId"),
                    }
                };

                // Products are listed once each, although Alpha has two rows.
                Assert.Equal(new[] { "Alpha", "Beta" }, calculator.GetFieldValues(0).Select(x => x.DisplayText));
                // Choosing product 10 narrows the pests to that product's two rows.
                calculator.SetProductFieldValue(10);
                Assert.Equal(new[] { "Ant", "Wasp" }, calculator.GetFieldValues(1).Select(x => x.DisplayText));

                calculator.SetFieldValue(1, calculator.GetFieldValues(1).Single(x => x.DisplayText == "Ant"));
                // With product and pest set, one row is left, so rate and tank each offer exactly
                // one value.
                calculator.SetFieldValue(2, calculator.GetFieldValues(2).Single());
                calculator.SetFieldValue(3, calculator.GetFieldValues(3).Single());
                // Formula 5 multiplies rate by tank size: 4 × 2.5 gives 10.0, shown with the row's
                // unit L.
                Assert.Equal("10.0 L", calculator.GetFieldValues(4).Single().DisplayText);

                calculator.SetFieldValue(1, calculator.GetFieldValues(1).Single(x => x.DisplayText == "Wasp"));
                // The Wasp row has no formula id, so the result field shows RTU instead of a
                // number.
                Assert.Equal("RTU", calculator.GetFieldValues(4).Single().DisplayText);
            }
        }

        // Inputs: tank size (6) 15, application rate (7) 20, perimeter (8) 100, area (11) 50,
        // spots (14) 3, treatments (15) 2, bait stations (16) 4, blocks per station (17) 5;
        // result multiplier 2.
        [Theory]
        [InlineData(1, "3 u")]
        [InlineData(2, "100 u")]
        [InlineData(3, "8 u")]
        [InlineData(4, "4")]
        [InlineData(5, "300 u")]
        [InlineData(6, "60 u")]
        [InlineData(7, "10 u")]
        [InlineData(8, "40 u")]
        [InlineData(9, "80 u")]
        [InlineData(10, "20 u")]
        [InlineData(11, "3000.00 u")]
        public void Formula_computes_from_its_input_fields(int formulaId, string expected)
        {
            using (SharedLibraryTestPlatform.Start())
            {
                var calculator = new ApplicationRateCalculator
                {
                    ApplicationCalculationRates = new List<ApplicationCalculationRate>
                    {
                        new ApplicationCalculationRate { Id = 7, ResultFormulaId = formulaId, ResultMultiplier = 2, ResultUnit = "u" }
                    },
                    CalculationFields = new List<CalculationField>
                    {
                        Field(6, 3, value: "15"), Field(7, 3, value: "20"), Field(8, 3, value: "100"), Field(11, 3, value: "50"),
                        Field(14, 3, value: "3"), Field(15, 3, value: "2"), Field(16, 3, value: "4"), Field(17, 3, value: "5"),
                        Field(30, 5, "ResultFormulaId"),
                    }
                };

                // Index 8 is the ninth field, the result. For formula 5, 20 × 15 gives 300.
                // Formula 4's expected text has no unit, and formula 11's has two decimals.
                Assert.Equal(expected, calculator.GetFieldValues(8).Single().DisplayText);
            }
        }
    }
}
