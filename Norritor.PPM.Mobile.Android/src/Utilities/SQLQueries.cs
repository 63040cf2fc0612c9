/*
 * Holds SQL text for the local database. Each ? placeholder is bound positionally by the code that
 * runs the query.
 */
namespace Norritor.PPM.Mobile.Android.Utilities
{
    public class SQLQueries
    {
        public const string SQLQueryForProductsList = "SELECT * FROM Products where ShowInHomePage = ? order by ProductName";

        public const string SQLQueryForProductDetails = "SELECT * FROM ProductAttributeMappings WHERE ProductId = ?";

        /// <summary>
        /// Joins each attribute mapping of one product to its attribute name, restricted to three
        /// fixed attribute ids.
        /// </summary>
        public const string SQLQueryForWorkSafetyDetails = "Select pm.ProductId, a.ATTRIBUTEID AttributeId,  a.ATTRIBUTENAME AttributeName, pm.Value from Attributes a Inner Join ProductAttributeMappings pm on A.ATTRIBUTEID = pm.AttributeId Where pm.ProductId = ? And pm.AttributeId in (18,19,20)";

        public const string SQLQueryForPestsList = "SELECT *  FROM Pests Where IsActive = 1";

        public const string SQLQueryForSprayableProductsList = "SELECT * FROM Products Where ProductType=?";
        /// <summary>
        /// Same text as SQLQueryForProductsList.
        /// </summary>
        public const string SQLQueryForAllProductsList = "SELECT * FROM Products where ShowInHomePage = ? order by ProductName";
    }
}
