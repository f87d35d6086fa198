// Stand-in for EntityFramework6.Npgsql: turns EF6 query, insert, update and delete command trees into PostgreSQL SQL.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;

namespace Npgsql
{
    // Every relational node becomes a derived table whose columns are named uniquely; a row-typed value
    // (a join's row, an entity) is a list of columns keyed by its property path ("Extent1.Id").
    internal class SqlGenerator
    {
        class Col { public string Path, Name; public Col(string path, string name) { Path = path; Name = name; } }
        class Rel { public string Sql; public List<Col> Cols; public Rel(string sql, List<Col> cols) { Sql = sql; Cols = cols; } }
        class Bound { public string Alias, From; public List<Col> Cols; }

        readonly NpgsqlCommand _command;
        readonly Dictionary<string, Bound> _scope = new Dictionary<string, Bound>();
        bool _dml;
        int _n;

        public SqlGenerator(NpgsqlCommand command) { _command = command; }

        public string Generate(DbCommandTree tree)
        {
            switch (tree)
            {
                case DbQueryCommandTree q:
                    var b = BindRel(Relation(q.Query), "_top");
                    return "SELECT " + string.Join(", ", b.Cols.Select(c => b.Alias + "." + Q(c.Name))) + " FROM " + b.From;
                case DbInsertCommandTree i:
                    _dml = true;
                    var table = Target(i.Target);
                    var sets = i.SetClauses.Cast<DbSetClause>().ToList();
                    return "INSERT INTO " + table + (sets.Count == 0 ? " DEFAULT VALUES" : " (" + string.Join(", ", sets.Select(s => Q(((DbPropertyExpression)s.Property).Property.Name)))
                        + ") VALUES (" + string.Join(", ", sets.Select(s => Sql(s.Value))) + ")") + Returning(i.Returning);
                case DbUpdateCommandTree u:
                    _dml = true;
                    table = Target(u.Target);
                    var assign = u.SetClauses.Cast<DbSetClause>().Select(s => Q(((DbPropertyExpression)s.Property).Property.Name) + " = " + Sql(s.Value)).ToList();
                    if (assign.Count == 0) { var k = _scope[u.Target.VariableName].Cols[0].Name; assign.Add(Q(k) + " = t." + Q(k)); }
                    return "UPDATE " + table + " SET " + string.Join(", ", assign) + " WHERE " + Sql(u.Predicate) + Returning(u.Returning);
                case DbDeleteCommandTree d:
                    _dml = true;
                    return "DELETE FROM " + Target(d.Target) + " WHERE " + Sql(d.Predicate);
                default:
                    throw new NotSupportedException(tree.GetType().Name);
            }
        }

        string Target(DbExpressionBinding target)
        {
            var set = ((DbScanExpression)target.Expression).Target;
            _scope[target.VariableName] = new Bound { Alias = "t", Cols = set.ElementType.Members.OfType<EdmProperty>().Select(p => new Col(p.Name, p.Name)).ToList() };
            return Table(set) + " AS t";
        }

        string Returning(DbExpression returning) =>
            returning == null ? "" : " RETURNING " + string.Join(", ", Expand(returning).Select(e => e.Value));

        internal static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        internal static string Table(EntitySetBase set) => Q(set.Schema) + "." + Q(set.Table ?? set.Name);

        string NewName() => "_" + (++_n);

        static string Path(string prefix, string name) => prefix.Length == 0 ? name : name.Length == 0 ? prefix : prefix + "." + name;

        Bound Bind(DbExpressionBinding binding) => BindRel(Relation(binding.Expression), binding.VariableName);

        Bound BindRel(Rel rel, string variable)
        {
            var alias = "t" + (++_n);
            return _scope[variable] = new Bound { Alias = alias, From = rel.Sql + " AS " + alias, Cols = rel.Cols };
        }

        static Rel Sub(string sql, List<Col> cols) => new Rel("(" + sql + ")", cols);

        // Relational expressions: each one a derived table. Set operations pair their columns by position.
        Rel Relation(DbExpression e)
        {
            switch (e)
            {
                case DbScanExpression s:
                    return new Rel(Table(s.Target), s.Target.ElementType.Members.OfType<EdmProperty>().Select(p => new Col(p.Name, p.Name)).ToList());
                case DbFilterExpression f:
                {
                    var a = Bind(f.Input);
                    return Sub("SELECT " + a.Alias + ".* FROM " + a.From + " WHERE " + Sql(f.Predicate), a.Cols);
                }
                case DbProjectExpression p:
                {
                    var a = Bind(p.Input);
                    return Select(Expand(p.Projection), " FROM " + a.From);
                }
                case DbSortExpression s:
                {
                    var a = Bind(s.Input);
                    return Sub("SELECT " + a.Alias + ".* FROM " + a.From + OrderBy(s.SortOrder), a.Cols);
                }
                case DbSkipExpression s:
                {
                    var a = Bind(s.Input);
                    return Sub("SELECT " + a.Alias + ".* FROM " + a.From + OrderBy(s.SortOrder) + " OFFSET " + Sql(s.Count), a.Cols);
                }
                case DbLimitExpression l:
                {
                    var a = BindRel(Relation(l.Argument), NewName());
                    return Sub("SELECT " + a.Alias + ".* FROM " + a.From + " LIMIT " + Sql(l.Limit), a.Cols);
                }
                case DbDistinctExpression d:
                {
                    var a = BindRel(Relation(d.Argument), NewName());
                    return Sub("SELECT DISTINCT " + a.Alias + ".* FROM " + a.From, a.Cols);
                }
                case DbJoinExpression j:
                {
                    var l = Bind(j.Left);
                    var r = Bind(j.Right);
                    var kind = j.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : j.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " FULL OUTER JOIN ";
                    return Select(Flatten(new[] { j.Left, j.Right }), " FROM " + l.From + kind + r.From + " ON " + Sql(j.JoinCondition));
                }
                case DbCrossJoinExpression c:
                {
                    var from = " FROM " + string.Join(" CROSS JOIN ", c.Inputs.Select(i => Bind(i).From).ToList());
                    return Select(Flatten(c.Inputs), from);
                }
                case DbApplyExpression a:
                {
                    var i = Bind(a.Input);
                    var x = Bind(a.Apply);
                    var join = a.ExpressionKind == DbExpressionKind.CrossApply ? " CROSS JOIN LATERAL " + x.From : " LEFT JOIN LATERAL " + x.From + " ON TRUE";
                    return Select(Flatten(new[] { a.Input, a.Apply }), " FROM " + i.From + join);
                }
                case DbGroupByExpression g:
                {
                    // The keys are computed in an inner select, then grouped on by name.
                    var a = BindRel(Relation(g.Input.Expression), g.Input.VariableName);
                    var keys = g.Keys.Select(k => (Sql: Sql(k), Name: NewName())).ToList();
                    var inner = Sub("SELECT " + a.Alias + ".*" + string.Concat(keys.Select(k => ", " + k.Sql + " AS " + Q(k.Name))) + " FROM " + a.From, a.Cols);
                    var b = BindRel(inner, g.Input.GroupVariableName);
                    var props = ((RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    var items = keys.Select((k, i) => new KeyValuePair<string, string>(props[i].Name, b.Alias + "." + Q(k.Name)))
                        .Concat(g.Aggregates.Select((x, i) => new KeyValuePair<string, string>(props[keys.Count + i].Name, Aggregate((DbFunctionAggregate)x)))).ToList();
                    return Select(items, " FROM " + b.From + (keys.Count == 0 ? "" : " GROUP BY " + string.Join(", ", keys.Select(k => b.Alias + "." + Q(k.Name)))));
                }
                case DbUnionAllExpression _:
                case DbExceptExpression _:
                case DbIntersectExpression _:
                {
                    var be = (DbBinaryExpression)e;
                    var l = BindRel(Relation(be.Left), NewName());
                    var r = BindRel(Relation(be.Right), NewName());
                    var cols = l.Cols.Select(c => new Col(c.Path, NewName())).ToList();
                    var op = e is DbUnionAllExpression ? " UNION ALL " : e is DbExceptExpression ? " EXCEPT " : " INTERSECT ";
                    return Sub("(SELECT " + string.Join(", ", l.Cols.Select((c, i) => l.Alias + "." + Q(c.Name) + " AS " + Q(cols[i].Name))) + " FROM " + l.From + ")" + op
                        + "(SELECT " + string.Join(", ", r.Cols.Select(c => r.Alias + "." + Q(c.Name))) + " FROM " + r.From + ")", cols);
                }
                case DbNewInstanceExpression n when n.ResultType.EdmType is CollectionType:
                {
                    var rows = n.Arguments.Select(Expand).ToList();
                    var cols = rows[0].Select(x => new Col(x.Key, NewName())).ToList();
                    return Sub(string.Join(" UNION ALL ", rows.Select(row => "SELECT " + string.Join(", ", row.Select((x, i) => x.Value + " AS " + Q(cols[i].Name))))), cols);
                }
                default:
                    // Only the relational kinds above are translated; other kinds throw here,
                    // where the public provider translates more of them.
                    throw new NotSupportedException(e.ExpressionKind.ToString());
            }
        }

        Rel Select(List<KeyValuePair<string, string>> items, string from)
        {
            var cols = items.Select(i => new Col(i.Key, NewName())).ToList();
            return Sub("SELECT " + string.Join(", ", items.Select((i, n) => i.Value + " AS " + Q(cols[n].Name))) + from, cols);
        }

        List<KeyValuePair<string, string>> Flatten(IEnumerable<DbExpressionBinding> inputs) =>
            inputs.SelectMany(i => _scope[i.VariableName].Cols.Select(c => new KeyValuePair<string, string>(Path(i.VariableName, c.Path), _scope[i.VariableName].Alias + "." + Q(c.Name)))).ToList();

        // SQL Server orders nulls first ascending; so do these.
        string OrderBy(IList<DbSortClause> order) =>
            " ORDER BY " + string.Join(", ", order.Select(s => Sql(s.Expression) + (s.Ascending ? " ASC NULLS FIRST" : " DESC NULLS LAST")));

        string Aggregate(DbFunctionAggregate a)
        {
            var arg = a.Arguments.Count == 0 ? "*" : (a.Distinct ? "DISTINCT " : "") + Sql(a.Arguments[0]);
            var name = a.Function.Name == "BigCount" ? "COUNT" : a.Function.Name == "Avg" ? "AVG" : a.Function.Name.ToUpperInvariant();
            return "CAST(" + name + "(" + arg + ") AS " + TypeName(a.ResultType) + ")";
        }

        // A value as (property path, SQL) pairs: one pair for a scalar, one per column for a row or entity.
        List<KeyValuePair<string, string>> Expand(DbExpression e)
        {
            if (e is DbNewInstanceExpression n && n.ResultType.EdmType is RowType row)
            {
                return row.Properties.SelectMany((p, i) => Expand(n.Arguments[i]).Select(x => new KeyValuePair<string, string>(Path(p.Name, x.Key), x.Value))).ToList();
            }
            if (!Scalar(e.ResultType) && PathOf(e, out var variable, out var path))
            {
                var b = _scope[variable];
                return b.Cols.Where(c => path.Length == 0 || c.Path.StartsWith(path + "."))
                    .Select(c => new KeyValuePair<string, string>(path.Length == 0 ? c.Path : c.Path.Substring(path.Length + 1), b.Alias + "." + Q(c.Name))).ToList();
            }
            return new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("", Sql(e)) };
        }

        static bool Scalar(TypeUsage type) => type.EdmType is PrimitiveType || type.EdmType is EnumType;

        static bool PathOf(DbExpression e, out string variable, out string path)
        {
            if (e is DbVariableReferenceExpression v) { variable = v.VariableName; path = ""; return true; }
            if (e is DbPropertyExpression p && PathOf(p.Instance, out variable, out var parent)) { path = Path(parent, p.Property.Name); return true; }
            variable = path = null;
            return false;
        }

        static PrimitiveTypeKind Kind(TypeUsage type) =>
            type.EdmType is EnumType en ? en.UnderlyingType.PrimitiveTypeKind : ((PrimitiveType)type.EdmType).PrimitiveTypeKind;

        static string TypeName(TypeUsage type) => NpgsqlProviderManifest.Types[Kind(type)].Name;

        // Scalar expressions.
        string Sql(DbExpression e)
        {
            switch (e)
            {
                case DbConstantExpression c: return Constant(c.Value, e.ResultType);
                case DbNullExpression _: return "CAST(NULL AS " + TypeName(e.ResultType) + ")";
                case DbParameterReferenceExpression p: return "@" + p.ParameterName;
                case DbVariableReferenceExpression _:
                case DbPropertyExpression _:
                    if (!PathOf(e, out var variable, out var path)) throw new NotSupportedException(e.ExpressionKind.ToString());
                    var b = _scope[variable];
                    var col = b.Cols.FirstOrDefault(c => c.Path == path) ?? throw new NotSupportedException(variable + ": " + path + " not in " + string.Join(",", b.Cols.Select(c => c.Path)));
                    return b.Alias + "." + Q(col.Name);
                case DbComparisonExpression c:
                    var op = c.ExpressionKind == DbExpressionKind.Equals ? " = " : c.ExpressionKind == DbExpressionKind.NotEquals ? " <> " : c.ExpressionKind == DbExpressionKind.LessThan ? " < "
                        : c.ExpressionKind == DbExpressionKind.LessThanOrEquals ? " <= " : c.ExpressionKind == DbExpressionKind.GreaterThan ? " > " : " >= ";
                    return "(" + Sql(c.Left) + op + Sql(c.Right) + ")";
                case DbLikeExpression l:
                    return "(" + Sql(l.Argument) + " LIKE " + Sql(l.Pattern) + (l.Escape is DbNullExpression ? "" : " ESCAPE " + Sql(l.Escape)) + ")";
                case DbIsNullExpression n: return "(" + Sql(n.Argument) + " IS NULL)";
                case DbAndExpression a: return "(" + Sql(a.Left) + " AND " + Sql(a.Right) + ")";
                case DbOrExpression o: return "(" + Sql(o.Left) + " OR " + Sql(o.Right) + ")";
                case DbNotExpression n: return "(NOT " + Sql(n.Argument) + ")";
                case DbArithmeticExpression a:
                    if (a.ExpressionKind == DbExpressionKind.UnaryMinus) return "(-" + Sql(a.Arguments[0]) + ")";
                    var aop = a.ExpressionKind == DbExpressionKind.Plus ? " + " : a.ExpressionKind == DbExpressionKind.Minus ? " - " : a.ExpressionKind == DbExpressionKind.Multiply ? " * "
                        : a.ExpressionKind == DbExpressionKind.Divide ? " / " : " % ";
                    return "(" + Sql(a.Arguments[0]) + aop + Sql(a.Arguments[1]) + ")";
                case DbCaseExpression c:
                    return "CASE" + string.Concat(c.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(c.Then[i]))) + " ELSE " + Sql(c.Else) + " END";
                case DbCastExpression c: return "CAST(" + Sql(c.Argument) + " AS " + TypeName(c.ResultType) + ")";
                case DbInExpression i:
                    return i.List.Count == 0 ? "FALSE" : "(" + Sql(i.Item) + " IN (" + string.Join(", ", i.List.Select(Sql)) + "))";
                case DbIsEmptyExpression i:
                    return "(NOT EXISTS (SELECT 1 FROM " + BindRel(Relation(i.Argument), NewName()).From + "))";
                case DbElementExpression el:
                    var a1 = BindRel(Relation(el.Argument), NewName());
                    return "(SELECT " + a1.Alias + "." + Q(a1.Cols.Single().Name) + " FROM " + a1.From + ")";
                case DbFunctionExpression f: return Function(f);
                default: throw new NotSupportedException(e.ExpressionKind.ToString());
            }
        }

        string Constant(object value, TypeUsage type)
        {
            var kind = Kind(type);
            if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            if (!_dml && kind == PrimitiveTypeKind.Boolean) return (bool)value ? "TRUE" : "FALSE";
            if (!_dml && value is IFormattable f && kind != PrimitiveTypeKind.DateTime && kind != PrimitiveTypeKind.DateTimeOffset && kind != PrimitiveTypeKind.Time && kind != PrimitiveTypeKind.Guid)
            {
                return "CAST(" + f.ToString(value is double || value is float ? "R" : null, CultureInfo.InvariantCulture) + " AS " + TypeName(type) + ")";
            }
            // Any other value, and every value of an insert, update or delete, goes as a parameter.
            var name = "c__" + _command.Parameters.Count;
            _command.Parameters.Add(new NpgsqlParameter(name, NpgsqlProviderManifest.Types[kind].DbType) { Value = value });
            return "@" + name;
        }

        /// <summary>
        /// The public provider passes these string tests to PostgreSQL without lower(), so there
        /// they are case-sensitive.
        /// </summary>
        static readonly Dictionary<string, string> Functions = new Dictionary<string, string>
        {
            // Compared without regard to case, as SQL Server's default collation does (LINQ's Contains and StartsWith of a variable come as IndexOf).
            { "Contains", "(position(lower({1}) in lower({0})) > 0)" }, { "StartsWith", "starts_with(lower({0}), lower({1}))" }, { "EndsWith", "(right(lower({0}), length({1})) = lower({1}))" },
            { "IndexOf", "position(lower({0}) in lower({1}))" }, { "Length", "char_length({0})" }, { "ToLower", "lower({0})" }, { "ToUpper", "upper({0})" },
            { "Trim", "btrim({0})" }, { "LTrim", "ltrim({0})" }, { "RTrim", "rtrim({0})" }, { "Substring", "substr({0}, {1}, {2})" },
            { "Left", "left({0}, {1})" }, { "Right", "right({0}, {1})" }, { "Replace", "replace({0}, {1}, {2})" }, { "Concat", "({0} || {1})" },
            { "BitwiseAnd", "({0} & {1})" }, { "BitwiseOr", "({0} | {1})" }, { "BitwiseXor", "({0} # {1})" }, { "BitwiseNot", "(~{0})" },
            { "Abs", "abs({0})" }, { "Floor", "floor({0})" }, { "Ceiling", "ceiling({0})" }, { "Power", "power({0}, {1})" },
            { "Year", "CAST(date_part('year', {0}) AS int4)" }, { "Month", "CAST(date_part('month', {0}) AS int4)" }, { "Day", "CAST(date_part('day', {0}) AS int4)" },
            { "Hour", "CAST(date_part('hour', {0}) AS int4)" }, { "Minute", "CAST(date_part('minute', {0}) AS int4)" }, { "Second", "CAST(floor(date_part('second', {0})) AS int4)" },
            { "CurrentDateTime", "LOCALTIMESTAMP" }, { "CurrentUtcDateTime", "CAST(now() AT TIME ZONE 'UTC' AS timestamp)" }, { "CurrentDateTimeOffset", "now()" },
            { "TruncateTime", "date_trunc('day', {0})" }, { "NewGuid", "gen_random_uuid()" },
            { "AddDays", "({0} + {1} * interval '1 day')" }, { "AddHours", "({0} + {1} * interval '1 hour')" },
            { "AddMinutes", "({0} + {1} * interval '1 minute')" }, { "AddSeconds", "({0} + {1} * interval '1 second')" },
            // Like SQL Server's DATEDIFF: the number of unit boundaries crossed from the first to the second value.
            { "DiffDays", "CAST(floor(extract(epoch from {1}) / 86400) - floor(extract(epoch from {0}) / 86400) AS int4)" },
            { "DiffHours", "CAST(floor(extract(epoch from {1}) / 3600) - floor(extract(epoch from {0}) / 3600) AS int4)" },
            { "DiffMinutes", "CAST(floor(extract(epoch from {1}) / 60) - floor(extract(epoch from {0}) / 60) AS int4)" },
            { "DiffSeconds", "CAST(floor(extract(epoch from {1})) - floor(extract(epoch from {0})) AS int4)" },
        };

        string Function(DbFunctionExpression f)
        {
            var args = f.Arguments.Select(Sql).ToArray();
            if (f.Function.NamespaceName == "Edm")
            {
                if (f.Function.Name == "Round") return "round(" + string.Join(", ", args) + ")";
                if (!Functions.TryGetValue(f.Function.Name, out var template)) throw new NotSupportedException("Edm." + f.Function.Name);
                return string.Format(template, args);
            }
            return f.Function.Name + "(" + string.Join(", ", args) + ")";
        }
    }
}
