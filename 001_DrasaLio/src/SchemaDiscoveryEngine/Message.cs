namespace DrasaLio.SchemaDiscovery;

public class Message
{
  public string Name { get; set; }

  public Guid ID { get; set; }

  public string Type { get; set; }

  public string Message1 { get; set; }

  public string Message2 { get; set; }

  public Message(string name, Guid objectID, string type, string message) : this(name, objectID, type, message, "")
  {
  }

  public Message(string name, Guid objectID, string type, string message1, string message2)
  {
    Name = name;
    ID = objectID;
    Type = type;
    Message1 = message1;
    Message2 = message2;
  }
}
