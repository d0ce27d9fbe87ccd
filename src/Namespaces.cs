// Namespaces that a few files import; they hold nothing of their own.
namespace KyGameLibrary { }
namespace ProjectMiko { }
namespace CommandData { }
