/*
 * Builds a compiled delegate once for each TIn/TOut pair. The delegate creates a new TOut and
 * copies each writable TOut property from the TIn property of the same name. The static field
 * initializer runs the expression build on the first use of the pair, and Trans then just invokes
 * the cached delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Linq.Expressions;
using System.Reflection;

namespace ReiBoot.Helper
{
    /// <summary>
    /// 获取TIn到TOut的转换函数作为缓存(成员名要对应)
    /// </summary>
    /// <typeparam name="TIn"></typeparam>
    /// <typeparam name="TOut"></typeparam>
    public static class TransExpV2<TIn, TOut>
    {
        private static readonly Func<TIn, TOut> cache = GetFunc();

        private static Func<TIn, TOut> GetFunc()
        {
            ParameterExpression parameterExpression = Expression.Parameter(typeof(TIn), "p");
            List<MemberBinding> memberBindingList = new List<MemberBinding>();

            #region 反射拿到Out对象的属性信息
            System.Reflection.PropertyInfo[] propertyInfos = typeof(TOut).GetProperties();
            foreach (var item in propertyInfos)
            {
                // Read-only TOut properties are skipped. Each remaining one must have a readable
                // TIn property of the same name, or building the binding throws while the type is
                // initialized.
                if (!item.CanWrite)
                    continue;
                MemberExpression property = Expression.Property(parameterExpression, typeof(TIn).GetProperty(item.Name));
                MemberBinding memberBinding = Expression.Bind(item, property);
                memberBindingList.Add(memberBinding);
            }
            #endregion
            MemberInitExpression memberInitExpression = Expression.MemberInit(Expression.New(typeof(TOut)), memberBindingList.ToArray());
            Expression<Func<TIn, TOut>> lambda = Expression.Lambda<Func<TIn, TOut>>(memberInitExpression, new ParameterExpression[] { parameterExpression });
            Func<TIn, TOut> func = lambda.Compile();
            return func;

        }
        public static TOut Trans(TIn tIn)
        {
            return cache(tIn);
        }
    }
}
