/*
 * Declares the contracts for message-driven dispatch: a message carries a name, body and type, and
 * a controller maps message names to command types and views and runs the matching command.
 */
using System;

public interface ICommand
{
    void Execute(IMessage message);
}
public interface IController
{
    void RegisterCommand(string messageName, Type commandType);
    void RegisterViewCommand(IView view, string[] commandNames);
    void ExecuteCommand(IMessage message);
    void RemoveCommand(string messageName);
    void RemoveViewCommand(IView view, string[] commandNames);
    bool HasCommand(string messageName);
}

public interface IMessage
{
    string Name { get; }
    object Body { get; set; }
    string Type { get; set; }

    /// <summary>
    /// Every class already meets this through object.ToString.
    /// </summary>
    string ToString();
}
public interface IView
{
    void OnMessage(IMessage message);
}
