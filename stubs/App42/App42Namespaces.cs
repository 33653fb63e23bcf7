// Stand-in for the App42 SDK's other namespaces that the game imports but uses nothing from (storage, social, attachments, common).
namespace App42 { public static class App42Log { } }
namespace App42.Common { public class App42Config { } }
namespace App42.Service.Storage { public class StorageService { } }
namespace App42.Social { public class SocialService { } }
namespace App42.Storage.Attachments { public class Attachment { } }
