namespace DrasaLio.SQLServices;

public class CreateDbObjectsSQLStatementVisitor : SQLStatementVisitor
{
    public CreateDbObjectsSQLStatementVisitor() { }
    public override void Visit(CompoundExpression expression)
    {
        base.Visit(expression);
        var stack = new Stack<IExpression>(expression.SubExpressions);
        var returnstack = new Stack<IExpression>();
        while (stack.Count > 0)
        {
            if (stack.Peek() is Identifier && stack.Peek().Operator == OperatorType.DOT && IsIdentifierChain(stack))
                { returnstack.Push(ConvertIdentifierChainToDbObject(stack)); }
            else
            {
                do { returnstack.Push(stack.Pop()); } 
                while (stack.Count > 0 && stack.Peek().Operator != OperatorType.DOT);
            }
        }
        expression.SubExpressions = returnstack.ToList();
    }
    private static bool IsIdentifierChain(Stack<IExpression> expressions)
    {
        var stack = new Stack<IExpression>(new Stack<IExpression>(expressions));
        if (stack.Peek() is Identifier && stack.Peek().Operator == OperatorType.DOT)
        {
            while (stack.Count > 1)
            {
                stack.Pop();
                if (stack.Peek().Operator != OperatorType.DOT) break;
            }
            if (stack.Peek() is Identifier)
            { return true; }
        }
        return false;
    }
    private static DbObject ConvertIdentifierChainToDbObject(Stack<IExpression> stack)
    {
        var dbo = new DbObject();
        while (stack.Count > 1)
        {
            IExpression expr = stack.Pop();
            expr.Operator = null;
            if (expr.UnaryOperator != null) dbo.UnaryOperator = expr.UnaryOperator;
            dbo.PushIdentifier(expr as Identifier, false);
            if (stack.Peek().Operator != OperatorType.DOT)
            {
                expr = stack.Pop();
                dbo.Operator = expr.Operator;
                expr.Operator = null;
                if (expr.UnaryOperator != null) dbo.UnaryOperator = expr.UnaryOperator;
                dbo.PushIdentifier(expr as Identifier, false);
                break;
            }
        }
        return dbo;
    }
}
