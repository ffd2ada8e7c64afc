// Part of the phone runtime stand-in (LINQ to SQL): runs queries over the in-memory tables with
// LINQ to Objects. Ordering by a string member stored as an INT column orders by its number, and
// Contains on a NULL string column is false (SQL LIKE), as the database would.
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Data.Linq
{
    internal sealed class TableQueryProvider : ExpressionVisitor, IQueryProvider
    {
        public static readonly TableQueryProvider Instance = new TableQueryProvider();

        public IQueryable CreateQuery(Expression expression)
        {
            Type element = expression.Type.GetInterfaces().Concat(new[] { expression.Type })
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(TableQuery<>).MakeGenericType(element), expression);
        }

        public IQueryable<T> CreateQuery<T>(Expression expression) { return new TableQuery<T>(expression); }

        public object Execute(Expression expression)
        {
            Expression e = Visit(expression);
            return ((IQueryProvider)Activator.CreateInstance(typeof(EnumerableQuery<>).MakeGenericType(e.Type), e)).Execute(e);
        }

        public T Execute<T>(Expression expression)
        {
            Expression e = Visit(expression);
            return ((IQueryProvider)new EnumerableQuery<T>(e)).Execute<T>(e);
        }

        internal IEnumerable<T> Run<T>(Expression expression)
        {
            return new EnumerableQuery<T>(Visit(expression));
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            MethodInfo m = node.Method;
            if (m.DeclaringType == typeof(string) && m.Name == "Contains")
            {
                var call = (MethodCallExpression)base.VisitMethodCall(node);
                return Expression.AndAlso(Expression.NotEqual(call.Object, Expression.Constant(null)), call);
            }
            if (m.DeclaringType == typeof(Queryable) && node.Arguments.Count == 2
                && (m.Name == "OrderBy" || m.Name == "OrderByDescending" || m.Name == "ThenBy" || m.Name == "ThenByDescending"))
            {
                var lambda = StripQuotes(node.Arguments[1]) as LambdaExpression;
                if (lambda != null && lambda.Body is MemberExpression member && member.Type == typeof(string) && IsIntColumn(member.Member))
                {
                    Expression source = Visit(node.Arguments[0]);
                    var key = Expression.Lambda(Expression.Call(typeof(TableQueryProvider).GetMethod("IntKey", BindingFlags.NonPublic | BindingFlags.Static), lambda.Body), lambda.Parameters);
                    MethodInfo generic = m.GetGenericMethodDefinition().MakeGenericMethod(m.GetGenericArguments()[0], typeof(long));
                    return Expression.Call(generic, source, Expression.Quote(key));
                }
            }
            // Any method runs here as LINQ to Objects, where string comparisons are
            // case-sensitive; LINQ to SQL throws NotSupportedException for untranslatable calls,
            // and SQL CE ignores case by default.
            return base.VisitMethodCall(node);
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            // a table becomes a LINQ to Objects query over a copy of its rows
            if (node.Value is IEntityTable table)
            {
                IQueryable rows = table.Snapshot();
                return Expression.Constant(rows, typeof(IQueryable<>).MakeGenericType(rows.ElementType));
            }
            return base.VisitConstant(node);
        }

        private static bool IsIntColumn(MemberInfo member)
        {
            var attr = member.GetCustomAttribute<ColumnAttribute>();
            return attr != null && attr.DbType != null
                && (attr.DbType.StartsWith("INT", StringComparison.OrdinalIgnoreCase) || attr.DbType.StartsWith("BIGINT", StringComparison.OrdinalIgnoreCase));
        }

        private static long IntKey(string s)
        {
            long v;
            return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : long.MinValue;
        }

        private static Expression StripQuotes(Expression e)
        {
            while (e.NodeType == ExpressionType.Quote) e = ((UnaryExpression)e).Operand;
            return e;
        }
    }

    internal sealed class TableQuery<T> : IOrderedQueryable<T>
    {
        private readonly Expression expression;

        public TableQuery(Expression expression) { this.expression = expression; }

        public Type ElementType { get { return typeof(T); } }
        public Expression Expression { get { return expression; } }
        public IQueryProvider Provider { get { return TableQueryProvider.Instance; } }

        public IEnumerator<T> GetEnumerator() { return TableQueryProvider.Instance.Run<T>(expression).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
