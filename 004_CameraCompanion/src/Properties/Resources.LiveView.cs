namespace CameraCompanion.Properties {
    // Strings of the live view that the generated class lacks (entries in Resources.resx).
    public partial class Resources {
        public static string DoorStation_AnswerCall {
            get {
                return ResourceManager.GetString("DoorStation_AnswerCall", resourceCulture);
            }
        }
    }
}
