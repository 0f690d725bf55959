namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Linq.Expressions;

	/// <summary>
	/// Names properties from lambda expressions, so bindings survive renames.
	/// </summary>
	public static class PropertyUtility
	{
		/// <summary>
		/// Gets the name of the member that the expression reads, e.g. <c>o =&gt; o.SelectedValue</c> gives "SelectedValue".
		/// </summary>
		public static string NameOf<T, TResult>(Expression<Func<T, TResult>> expression)
		{
			Expression body = expression.Body;
			if (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
			{
				body = ((UnaryExpression)body).Operand;
			}
			var member = body as MemberExpression;
			if (member == null)
			{
				throw new ArgumentException("The expression does not read a member.", "expression");
			}
			return member.Member.Name;
		}
	}
}
