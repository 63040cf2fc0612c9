/*
 * Acts as the single handler for dropdown calculation fields. Register adds it to the shared
 * factory under the Dropdown type. When filtering is switched on, Filter keeps only the rates
 * whose property named by the field's IdField, turned to text, equals the key of the current
 * selection. GetFields takes the base items, drops empty ones and sorts the rest by display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using CalculationFieldType = Norritor.PPM.Mobile.Shared.Constants.CalculationFieldType;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.CalculationFields
{
    internal class DropDownCaculationField : BaseCaculationField
    {
        /// <summary>
        /// Created once and held for the life of the process; the private constructor leaves
        /// Instance as the only way to reach it.
        /// </summary>
        private static DropDownCaculationField instance = new DropDownCaculationField();

        private DropDownCaculationField()
        { }

        public static DropDownCaculationField Instance => instance;

        /// <summary>
        /// This must be called before the factory can hand this instance out for Dropdown fields.
        /// </summary>
        public override void Register()
        {
            CalculationFieldFactory.Instance.RegisterCalculationField(CalculationFieldType.Dropdown, this);
        }

        public override List<ApplicationCalculationRate> Filter(List<CalculationField> allCalculationFields, CalculationField calculationField, List<ApplicationCalculationRate> applicationRates)
        {
            if (!calculationField.ApplyFilter)
            {
                return applicationRates;
            }
            // Builds the predicate x => ToStringMethodInfo(x.<IdField>) == Key. For example, with
            // IdField "ProductId" and Key "12", a rate whose ProductId is 12 is kept.
            ParameterExpression parameterExp = Expression.Parameter(typeof(ApplicationCalculationRate), "x");

            MethodCallExpression propertyValue = Expression.Call(Expression.Property(parameterExp, calculationField.IdField), ToStringMethodInfo);

            // With no current selection, the rates come back unfiltered.
            if (calculationField.CurrentValue != null)
            {
                ConstantExpression searchValue = Expression.Constant(calculationField.CurrentValue.Key);
                Expression<Func<ApplicationCalculationRate, bool>> predicateExpression = Expression.Lambda<Func<ApplicationCalculationRate, bool>>(
                     Expression.Equal(propertyValue, searchValue), parameterExp);

                // The predicate is compiled on every call, and the result is a new list.
                applicationRates = applicationRates.Where(predicateExpression.Compile()).ToList();
            }
            return applicationRates;
        }

        public override List<CalculationFieldItem> GetFields(List<CalculationField> allCalculationFields, CalculationField calculationField,
            List<ApplicationCalculationRate> allApplicationCalculationRates, List<ApplicationCalculationRate> filteredApplicationCalculationRates)
        {
            return base.GetFields(allCalculationFields, calculationField, allApplicationCalculationRates, filteredApplicationCalculationRates).Where(x => !x.IsEmpty()).OrderBy(x => x.DisplayText).ToList();
        }
    }
}
