/*
 * Turns rate records into selectable items for calculation fields, and every field type derives
 * from it. The constructor looks up object.ToString and the four-argument CalculationFieldItem
 * constructor through AppSession.Instance.Platform, so the platform must be set before any
 * subclass singleton is first touched. GetFields picks either the filtered or the full rate list,
 * depending on ApplyFilter. GetKeyValues then compiles a lambda, made from property names given at
 * run time, that builds one item per rate. Subclasses override Register to add themselves to
 * CalculationFieldFactory, and may post-process the list that GetFields returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Norritor.PPM.Mobile.Shared.Helpers;

namespace Norritor.PPM.Mobile.Shared.CalculationFields
{
	abstract class BaseCaculationField
	{
        /// <summary>
        /// Looked up once per instance and reused for every ToString call that GetKeyValues emits.
        /// </summary>
        private MethodInfo toStringMethodInfo;
        /// <summary>
        /// Matches the constructor taking (int, string, string, string). If it were looked up with
        /// a different signature, Expression.New in GetKeyValues would fail.
        /// </summary>
        private ConstructorInfo calculationFieldItemConstructorInfo;

		public BaseCaculationField()
		{
            toStringMethodInfo = AppSession.Instance.Platform.GetMethodInfo(typeof(object), "ToString");
            calculationFieldItemConstructorInfo = AppSession.Instance.Platform.GetConstructorInfo(typeof(CalculationFieldItem), new Type[]
                                                                                                     {
                                                                                                         typeof(int),
                                                                                                         typeof(string),
                                                                                                         typeof(string),
                                                                                                         typeof(string)
                                                                                                     });
        }

        protected MethodInfo ToStringMethodInfo { get { return toStringMethodInfo; } }
        protected ConstructorInfo CalculationFieldItemConstructorInfo { get { return calculationFieldItemConstructorInfo; } }

        public abstract void Register();

        /// <summary>
        /// The default does no filtering and hands back the same list it was given. Subclasses may
        /// override this to narrow the rates before GetFields.
        /// </summary>
        public virtual List<ApplicationCalculationRate> Filter(List<CalculationField> allCalculationFields, CalculationField calculationField, List<ApplicationCalculationRate> applicationCalculationRates)
        {
            return applicationCalculationRates;
        }

		/// <summary>
		/// When ApplyFilter is false the filtered list is ignored, so a caller can pass anything
		/// for it in that case.
		/// </summary>
		public virtual List<CalculationFieldItem> GetFields(List<CalculationField> allCalculationFields, CalculationField calculationField, List<ApplicationCalculationRate> allApplicationCalculationRates, List<ApplicationCalculationRate> filteredApplicationCalculationRates)
        {
            List<CalculationFieldItem> calculationFieldItems = new List<CalculationFieldItem>();
            if (calculationField.ApplyFilter)
            {
                calculationFieldItems = GetKeyValues(filteredApplicationCalculationRates, calculationField.IdField, calculationField.TextField, calculationField.ValueFiled);
            }
            else
            {
                calculationFieldItems = GetKeyValues(allApplicationCalculationRates, calculationField.IdField, calculationField.TextField, calculationField.ValueFiled);
            }
            return calculationFieldItems;
        }

        /// <summary>
        /// Builds x =&gt; new CalculationFieldItem(x.Id, x.&lt;id&gt;.ToString(),
        /// x.&lt;text&gt;.ToString(), x.&lt;value&gt;.ToString()). Each named property must exist
        /// on T, or Expression.Property throws, and its value must be non-null, because ToString is
        /// called on it.
        /// </summary>
        private List<CalculationFieldItem> GetKeyValues<T>(List<T> data, string idFieldName, string textFieldName, string valueFieldName)
        {
            var calculationFieldItemParam = Expression.Parameter(typeof(T), "x");
            // T must have a property named Id. It is passed as the int argument without
            // conversion.
            var ideExpression = Expression.Property(calculationFieldItemParam, "Id");
            Expression keyExpression;
            if (!string.IsNullOrWhiteSpace(idFieldName))
            {
                keyExpression = Expression.Call(Expression.Property(calculationFieldItemParam, idFieldName), toStringMethodInfo);
            }
            else
            {
                // A blank field name becomes an empty string instead of a property read. With a
                // blank id field every item gets the same Key, so the grouping below keeps only
                // one item.
                keyExpression = Expression.Constant(string.Empty);
            }

            Expression textExpression;
            if (!string.IsNullOrWhiteSpace(textFieldName))
            {
                textExpression = Expression.Call(Expression.Property(calculationFieldItemParam, textFieldName), toStringMethodInfo);
            }
            else
            {
                textExpression = Expression.Constant(string.Empty);
            }

            Expression valueExpression;
            if (!string.IsNullOrWhiteSpace(valueFieldName))
            {
                valueExpression = Expression.Call(Expression.Property(calculationFieldItemParam, valueFieldName), toStringMethodInfo);
            }
            else
            {
                valueExpression = Expression.Constant(string.Empty);
            }
            var calculationFieldItemExpression = Expression.New(calculationFieldItemConstructorInfo,
                                                         ideExpression,
                                                         keyExpression,
                                                         textExpression,
                                                         valueExpression);

            var lambda = Expression.Lambda<Func<T, CalculationFieldItem>>(calculationFieldItemExpression, calculationFieldItemParam);
            // Keeps the first item for each distinct Key, in the order the keys first appear. For
            // example, rates with keys "3", "3", "5" give two items: the first "3" and the "5".
            return data.Select(lambda.Compile()).ToList().GroupBy(x => x.Key).Select(g => g.First()).ToList();
        }
    }
}
