// Stand-in for the ERP's database queries: LINQ over the in-memory tables, answered as the database
// answers it. A member or method of a null value gives null (a value type gives its default), and
// a comparison with null is false, where plain LINQ over objects would throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace InsERT.Moria.Sfera
{
    internal class Zapytanie<T> : IOrderedQueryable<T>, IQueryProvider
    {
        private readonly IQueryable<T> zrodlo;

        internal Zapytanie(IEnumerable<T> wiersze) : this(wiersze.ToList().AsQueryable()) { }

        private Zapytanie(IQueryable<T> zrodlo)
        {
            this.zrodlo = zrodlo;
        }

        public Type ElementType => typeof(T);
        public Expression Expression => zrodlo.Expression;
        public IQueryProvider Provider => this;

        public IEnumerator<T> GetEnumerator()
        {
            return zrodlo.Provider.CreateQuery<T>(new ZasadyNull().Visit(Expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new Zapytanie<TElement>(zrodlo.Provider.CreateQuery<TElement>(expression));
        }

        public IQueryable CreateQuery(Expression expression)
        {
            return zrodlo.Provider.CreateQuery(new ZasadyNull().Visit(expression));
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return zrodlo.Provider.Execute<TResult>(new ZasadyNull().Visit(expression));
        }

        public object Execute(Expression expression)
        {
            return zrodlo.Provider.Execute(new ZasadyNull().Visit(expression));
        }
    }

    internal class ZasadyNull : ExpressionVisitor
    {
        protected override Expression VisitMember(MemberExpression node)
        {
            Expression obiekt = Visit(node.Expression);
            return ZObiektu(obiekt, o => node.Update(o));
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            Expression obiekt = Visit(node.Object);
            var argumenty = Visit(node.Arguments);
            return ZObiektu(obiekt, o => node.Update(o, argumenty));
        }

        protected override Expression VisitBinary(BinaryExpression node)
        {
            var wynik = (BinaryExpression)base.VisitBinary(node);
            bool porownanie = node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual
                || node.NodeType == ExpressionType.LessThan || node.NodeType == ExpressionType.LessThanOrEqual
                || node.NodeType == ExpressionType.GreaterThan || node.NodeType == ExpressionType.GreaterThanOrEqual;
            if (!porownanie || JestStalaNull(wynik.Left) || JestStalaNull(wynik.Right))
                return wynik;
            var lewa = Expression.Variable(wynik.Left.Type);
            var prawa = Expression.Variable(wynik.Right.Type);
            Expression warunek = wynik.Update(lewa, wynik.Conversion, prawa);
            foreach (var strona in new[] { prawa, lewa }.Where(MozeBycNull))
                warunek = Expression.AndAlso(Expression.NotEqual(strona, Expression.Constant(null, strona.Type)), warunek);
            return Expression.Block(new[] { lewa, prawa }, Expression.Assign(lewa, wynik.Left), Expression.Assign(prawa, wynik.Right), warunek);
        }

        private static Expression ZObiektu(Expression obiekt, Func<Expression, Expression> czlon)
        {
            if (obiekt == null || !MozeBycNull(obiekt))
                return czlon(obiekt);
            var zmienna = Expression.Variable(obiekt.Type);
            Expression wynik = czlon(zmienna);
            return Expression.Block(new[] { zmienna },
                Expression.Assign(zmienna, obiekt),
                Expression.Condition(Expression.Equal(zmienna, Expression.Constant(null, obiekt.Type)), Expression.Default(wynik.Type), wynik));
        }

        private static bool MozeBycNull(Expression wyrazenie)
        {
            return !wyrazenie.Type.IsValueType || Nullable.GetUnderlyingType(wyrazenie.Type) != null;
        }

        private static bool JestStalaNull(Expression wyrazenie)
        {
            return wyrazenie is ConstantExpression stala && stala.Value == null;
        }
    }
}
