// Named by a using in EventADVSkipAnimationManager.cs; nothing in it is used.
namespace UJKNET.UxrpcMasterTypes
{
}
