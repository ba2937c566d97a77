// The framework's config and logging namespaces, which level data code imports; the game's log
// itself is LogIt, and nothing from these is used yet.
namespace FnpConfig { }
namespace FnpLogging { }
