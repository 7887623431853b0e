namespace TELTATRO.PluginEngineKit
{
}
